using System.Collections.Generic;
using static TelveBex.ModulesAvailable;

namespace TelveBex.Models
{

    /// <summary>
    /// Groups a module file's fonts in one list, which stays null until assigned.
    /// </summary>
    public class ModuleFileData
    {
        public List<FontData> fontData;
    }
}
