/*
 * Name parts of the keys under which BlackmarkValInfo saves its four values.
 */
namespace TelveBex
{
    public partial class App
    {
        public static readonly string strBVMin = "BVMin";
        public static readonly string strBVMax = "BVMax";
        public static readonly string strBVal = "BVal";
        public static readonly string strBVDef = "BVDef";
    }
}
