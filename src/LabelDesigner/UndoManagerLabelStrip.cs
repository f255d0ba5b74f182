/*
 * Keeps a linear history of label strip snapshots in which index counts the snapshots up to and
 * including the current state, so list[index - 1] is what is shown. Add records a new state and
 * drops anything that could still be redone, while Undo and Redo only move index and return the
 * snapshot to display.
 */
using System;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows;
using ralleza;
using System.Collections.Generic;
using System.Linq;

namespace LabelDesigner
{
    /// <summary>
    /// Management of undo/redo actions of label strip.
    /// </summary>
    internal class UndoManagerLabelStrip
    {
        public List<XElement> list;    // list of label strip snapshots
        public int index;              // Current undo-position

        public UndoManagerLabelStrip()
        {
            list = new List<XElement>();
            index = 0;
        }

        /// <summary>
        /// Clear list, set current undo-position to 0
        /// </summary>
        public void Clear()
        {
            list = new List<XElement>();
            index = 0;
        }

        /// <summary>
        /// Add snapshot of actual label strip.
        /// Redo-Informations are cleared.
        /// </summary>
        /// <param name="labelStrip"></param>
        public void Add(XElement labelStrip)
        {
            // After undos, entries at and past index are redo states and are removed from the end
            // backwards: [A,B,C] with index 1 becomes [A], and the new snapshot then gives [A,D]
            // with index 2.
            if (index < list.Count)
            {
                for (int i = list.Count - 1; i >= index; i--)
                {
                    list.RemoveAt(i);
                }
                index = list.Count;
            }
            list.Add(labelStrip);
            index++;
        }
        
        /// <summary>
        /// Undo last change and returns label strip
        /// </summary>
        /// <returns></returns>
        public XElement Undo()
        {
            try
            {
                // The first snapshot is the base state, so at index 1 there is nothing to undo and
                // null is returned.
                if (index > 1)
                {
                    index--;
                    return list[index - 1];
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Redo last undo and returns label strip
        /// </summary>
        /// <returns></returns>
        public XElement Redo()
        {
            try
            {
                if (index < list.Count)
                {
                    index++;
                    return list[index - 1];
                }
            }
            catch { }
            return null;
        }
    }
}
