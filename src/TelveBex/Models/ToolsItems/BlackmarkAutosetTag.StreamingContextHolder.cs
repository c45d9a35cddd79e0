/*
 * Declares, inside the black-mark auto-set tool entry, a sealed holder class whose single mutable
 * field carries a serialization StreamingContext.
 */
using TelveBex.Communication;
using System.Runtime.Serialization;

namespace TelveBex.Models.ToolsItems
{
    public partial class BlackmarkAutosetTag : ToolTag
    {
        internal sealed class StreamingContextHolder
        {
            /// <summary>
            /// This is a plain field rather than a property, so it can be assigned directly; until
            /// then it holds the default StreamingContext struct.
            /// </summary>
            internal StreamingContext Context;

            /// <summary>
            /// An internal constructor keeps code outside this assembly from creating holders.
            /// </summary>
            internal StreamingContextHolder()
            {
            }
        }
    }
}
