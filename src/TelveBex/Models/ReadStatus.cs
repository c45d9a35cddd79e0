/*
 * Tab status values a failed read leaves in TabsStatus: Disabled carries bit value 8, which locks
 * the tab and keeps its section out of saved files.
 */
namespace TelveBex
{
    public static class ReadStatus
    {
        public const int Disabled = 9;
    }
}
