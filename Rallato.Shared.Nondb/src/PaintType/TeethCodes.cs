/*
 * On first access, Instance builds under a lock one Hashtable shared by all instances, mapping
 * each ERallatoToothNumber value to its integer. Item then looks keys up in that table.
 */
using Rallato.Common.Mouth;
using System;
using System.Collections;

namespace Rallato.Shared.Nondb.PaintType
{
    /// <summary>
    /// Same lazy shared pattern as MODCodes, from a chart tooth to its tooth code (its number).
    /// </summary>
    public class TeethCodes : IDisposable
    {
        private static volatile Hashtable m_data;
        private static object m_syncroot = new object();
        private static volatile TeethCodes m_binstance;

        public static TeethCodes Instance
        {
            get
            {
                if (m_binstance == null)
                {
                    lock (m_syncroot)
                    {
                        if (m_data == null)
                        {
                            Hashtable data = new Hashtable();
                            // Hashtable.Add throws ArgumentException on a repeated key, so two
                            // enum names sharing one value would make building the table fail.
                            foreach (ERallatoToothNumber tooth in Enum.GetValues(typeof(ERallatoToothNumber)))
                                data.Add(tooth, (int)tooth);
                            m_data = data;
                        }
                        m_binstance = new TeethCodes();
                    }
                }
                return m_binstance;
            }
        }

        /// <summary>
        /// Leaves the shared table and instance in place; later Instance calls return the same
        /// data.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The key must be a boxed ERallatoToothNumber. A boxed int never equals a boxed enum, so
        /// an int key, like any unknown key, gives null.
        /// </summary>
        public object Item(object key)
        {
            return m_data[key];
        }
    }
}
