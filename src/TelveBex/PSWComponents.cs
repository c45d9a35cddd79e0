/*
 * Stores the parts of a firmware package as enum values in one shared list, where each value packs
 * bit flags: FLAG_MODULE marks a module, FLAG_AFTER marks it as placed after the firmware, and the
 * remaining low bits tell module kinds apart. Queries test these bits either by index or by
 * scanning for a value. Edits search the list linearly and change it in place. The two conversion
 * methods flip FLAG_AFTER on every module at once, so modules move between positions as a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelveBex
{
    public class PSWComponents : ICloneable
    {
        /// <summary>
        /// A before-module is FLAG_MODULE plus a kind bit (0x2000 | 0x2 = 0x2002), and its after
        /// form also sets FLAG_AFTER (0x2002 | 0x1000 = 0x3002); FW carries no flags.
        /// </summary>
        public enum PSWCOMPONENTS
        {
            FW = 0,

            MOD_BFONTS = 0x2002,
            MOD_BFLASHDISK = 0x2004,
            MOD_BLOGOS = 0x2008,
            MOD_BUNKNOWN = 0x2010,

            MOD_AFONTS = 0x3002,
            MOD_AFLASHDISK = 0x3004,
            MOD_ALOGOS = 0x3008,
            MOD_AUNKNOWN = 0x3010,

            // Hash entries of the modules: the module value with 0x4000 set; they are never
            // sent to the printer.
            MOD_BFLASHDISK_HASH = 0x6004,
            MOD_BLOGOS_HASH = 0x6008,
            MOD_BUNKNOWN_HASH = 0x6010,
            MOD_AFLASHDISK_HASH = 0x7004,
            MOD_ALOGOS_HASH = 0x7008,
            MOD_AUNKNOWN_HASH = 0x7010,

            FLAG_AFTER = 0x1000,
            FLAG_MODULE = 0x2000
        }

        // Variables
        List<PSWCOMPONENTS> items;
        public List<PSWCOMPONENTS> Items { get => items; set => items = value; }

        // Constructor
        public PSWComponents()
        {
            ResetList();
        }

        public object Clone()
        {
            // MemberwiseClone copies only the list reference, so Add or DelAll on a clone also
            // changes the original until ResetList gives one of them a new list.
            return MemberwiseClone();
        }

        // Methods
        public PSWCOMPONENTS[] GetList()
        {
            return Items.ToArray();
        }

        // Returns firmware component at position
        public PSWCOMPONENTS Get(int ipos)
        {
            return Items[ipos];
        }

        // Returns size of list
        public int Size()
        {
            return Items.Count();
        }

        public void ResetList()
        {
            // Assigns a new list instead of clearing the old one, so a shallow clone keeps its
            // entries.
            Items = new List<PSWCOMPONENTS>();
        }

        public void Add(PSWCOMPONENTS pc)
        {
            Items.Add(pc);
        }

        public void AddUnique(PSWCOMPONENTS pc)
        {
            if (!HasComponent(pc))
                Items.Add(pc);
        }

        public void DelAll(PSWCOMPONENTS pc)
        {
            // Each pass rescans from the start and removes one match until none remain, so [FW, X,
            // X] becomes [FW]; an absent value leaves the list unchanged.
            while (HasComponent(pc))
            {
                int index = GetComponentIndex(pc);
                Items.RemoveAt(index);
            }
        }

        public bool IsModule(int index)
        {
            return ((Items[index] & PSWCOMPONENTS.FLAG_MODULE) != 0) ? true : false;
        }

        public bool IsModuleBefore(int index)
        {
            // Only FLAG_AFTER is tested, so FW (0) also counts as "before"; pair this with
            // IsModule to test real modules.
            return ((Items[index] & PSWCOMPONENTS.FLAG_AFTER) == 0) ? true : false;
        }

        public bool IsModuleAfter(int index)
        {
            return ((Items[index] & PSWCOMPONENTS.FLAG_AFTER) != 0) ? true : false;
        }

        public bool HasComponent(PSWCOMPONENTS pc)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i] == pc)
                    return true;

            return false;
        }

        public int GetComponentIndex(PSWCOMPONENTS pc)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i] == pc)
                    return i;

            // Callers get -1 when nothing matches and must check for it before indexing.
            return -1;
        }

        public void ChangeFirstModuleFind(PSWCOMPONENTS pc, PSWCOMPONENTS newpc)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i] == pc)
                {
                    Items[i] = newpc;
                    // Only the first match is replaced, and with no match the list stays
                    // unchanged.
                    break;
                }
        }

        public bool HasModuleToChoose()
        {
            for (int i = 0; i < Items.Count; i++)
                if (IsModule(i))
                    return true;

            return false;
        }

        public bool HasBeginModules()
        {
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i] & PSWCOMPONENTS.FLAG_MODULE) != 0 && (Items[i] & PSWCOMPONENTS.FLAG_AFTER) == 0)
                    return true;

            return false;
        }

        public bool HasAfterModules()
        {
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i] & PSWCOMPONENTS.FLAG_MODULE) != 0 && (Items[i] & PSWCOMPONENTS.FLAG_AFTER) != 0)
                    return true;

            return false;
        }

        public void ConvertModuleBeforeToAfter()
        {
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i] & PSWCOMPONENTS.FLAG_MODULE) != 0 && (Items[i] & PSWCOMPONENTS.FLAG_AFTER) == 0)
                {
                    int pcint = (int)Items[i];
                    pcint = pcint | (int)PSWCOMPONENTS.FLAG_AFTER;
                    // Example: 0x2004 | 0x1000 gives 0x3004; FW is skipped because it lacks
                    // FLAG_MODULE.
                    Items[i] = (PSWCOMPONENTS)pcint;
                }
        }

        public void ConvertModuleAfterToBefore()
        {
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i] & PSWCOMPONENTS.FLAG_MODULE) != 0 && (Items[i] & PSWCOMPONENTS.FLAG_AFTER) != 0)
                {
                    int pcint = (int)Items[i];
                    // Example: 0x3008 & ~0x1000 gives 0x2008.
                    pcint = pcint & ~((int)PSWCOMPONENTS.FLAG_AFTER);
                    Items[i] = (PSWCOMPONENTS)pcint;
                }
        }
    }
}
