/*
 * Extends SetupItemLink with two serializable fields, an unsigned 64-bit source id and an int
 * value, each read and written through a property with no checks.
 */
namespace TelveBex.Models
{
    using TelveBex.Models;
    using System;
    
    [Serializable]
    public class SetupItemLinkComplete : SetupItemLink
    {
        ulong idSrc;
        int value;
        
        public ulong IdSrc
        {
            get
            {
                return this.idSrc;
            }
            set
            {
                this.idSrc = value;
            }
        }
        public int Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Here the bare value is the setter's argument, so the field must be reached
                // through this.
                this.value = value;
            }
        }
    }
}
