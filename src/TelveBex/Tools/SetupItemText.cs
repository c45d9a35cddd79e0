/*
 * Plain data record pairing a setup item's number with its title and description.
 */
namespace TelveBex.Tools
{

    public class SetupItemText
    {
        public uint ID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
