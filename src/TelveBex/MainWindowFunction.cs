
namespace TelveBex
{
    public class MainWindowFunction
    {
        // The templates of the main and secondary tabs: the plainest TabItem template, showing the header.
        public const string MainWindowKeys_内存文件头 = "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" TargetType=\"TabItem\"><Border Padding=\"6,2\"><ContentPresenter ContentSource=\"Header\" /></Border></ControlTemplate>";
        public const string PrintKeys_横放装入介质 = MainWindowKeys_内存文件头;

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
