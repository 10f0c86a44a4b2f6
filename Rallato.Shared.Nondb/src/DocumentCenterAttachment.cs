/*
 * Holds one attachment reference as a type string and an integer key.
 */
using System;
using System.Windows.Forms;

namespace Rallato.Shared.Nondb
{
    public class DocumentCenterAttachment
    {
        public string Type;
        public int Key;
    }
}
