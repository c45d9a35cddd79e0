/*
 * Holds the module codes a printer reports in its GETMODULESLIST reply, one text line per module,
 * in reply order.
 */
using System.Collections.Generic;

namespace TelveBex.Models
{
    public class ModuleItemPrnModuleList
    {
        List<string> _listPrnModules;
        public List<string> ListPrnModules
        {
            get { return _listPrnModules; }
            set { _listPrnModules = value; }
        }

        public ModuleItemPrnModuleList()
        {
            ListPrnModules = new List<string>();
        }
        public void AddTextLine(string line)
        {
            ListPrnModules.Add(line);
        }
    }
}
