
namespace TelveBex
{
    public class MainWindowFunction
    {
        // Properties -------------------------------
        private Views.Cell.CellValues _stData = new Views.Cell.CellValues();
        public MainWindowFunctionType Type
        {
            get { return _stData.Type; }
            set { _stData.Type = value; }
        }
        public string DescriptionRow1
        {
            get { return _stData.DescriptionRow1; }
            set { _stData.DescriptionRow1 = value; }
        }
        public string DescriptionRow2
        {
            get { return _stData.DescriptionRow2; }
            set { _stData.DescriptionRow2 = value; }
        }
    }
}
