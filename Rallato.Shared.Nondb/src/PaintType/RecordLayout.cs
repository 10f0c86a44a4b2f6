/*
 * RecordLayout holds one record's three header values and a byte buffer whose length is fixed by
 * the subclass chosen. Write puts the header and the whole buffer at a given stream offset.
 * IndexKey identifies an image and IndexValue locates it, giving a record offset and the image's
 * byte count. RecordLayoutStructReader uses those two numbers to skip the header, pull the image
 * bytes out and decode them to a Bitmap.
 */
using Rallato.Common.Mouth;
using System;
using System.Drawing;
using System.IO;

namespace Rallato.Shared.Nondb.PaintType.Utility
{
    /// <summary>
    /// One fixed-size record of PaintTypesBitmap.dat: Index, Length and RecToNextPtr (4 bytes each)
    /// followed by the image bytes, padded to the record's capacity.
    /// </summary>
    public class RecordLayout
    {
        /// <summary>
        /// Three 4-byte uint fields; the reader adds this to a record offset to reach the image
        /// bytes.
        /// </summary>
        public const int HeaderSize = 12;

        /// <summary>
        /// The index key of one image: tooth group, paint type and up to three surface masks.
        /// </summary>
        [Serializable]
        public struct IndexKey
        {
            public int teethno;
            public int painttype;
            public EPaint2DSurfMaskFlags mod1;
            public EPaint2DSurfMaskFlags mod2;
            public EPaint2DSurfMaskFlags mod3;

            /// <summary>
            /// Two keys are equal only when all five fields match, which keeps Equals consistent
            /// with GetHashCode.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is IndexKey))
                    return false;
                IndexKey k = (IndexKey)obj;
                return teethno == k.teethno && painttype == k.painttype && mod1 == k.mod1 && mod2 == k.mod2 && mod3 == k.mod3;
            }

            public override int GetHashCode()
            {
                // Worked example: with teethno 1, painttype 2, mod1 kO (2), mod2 kM (1) and mod3
                // 0, the steps are 397^2=399, then 399*397=158403, then ^2=158401, then ^(1<<7)
                // gives 158273. The shifts put mod2 and mod3 on different bits, so swapping them
                // changes the hash.
                return ((teethno * 397 ^ painttype) * 397 ^ (int)mod1) ^ ((int)mod2 << 7) ^ ((int)mod3 << 14);
            }
        }

        /// <summary>
        /// Where a record starts in the data file, and the image's own byte count.
        /// </summary>
        [Serializable]
        public struct IndexValue
        {
            public int offset;
            public int filesize;
        }

        /// <summary>
        /// Its length is the record's capacity, so ObjectSize for RecordLayout_1K is 12+1000=1012
        /// bytes.
        /// </summary>
        private readonly byte[] m_data;

        protected RecordLayout(int capacity)
        {
            m_data = new byte[capacity];
        }

        public uint Index { get; set; }
        public uint Length { get; set; }
        public uint RecToNextPtr { get; set; }

        public int ObjectSize
        {
            get { return HeaderSize + m_data.Length; }
        }

        /// <summary>
        /// Copies the image into the start of the buffer; any bytes past it stay zero in a new
        /// record. Array.Copy throws ArgumentException when the image is longer than the capacity.
        /// Length is not set here, so the caller sets it.
        /// </summary>
        public void CopyBytes(ref byte[] buffer)
        {
            Array.Copy(buffer, m_data, buffer.Length);
        }

        /// <summary>
        /// BinaryWriter writes little-endian, so the record takes 12 header bytes plus the full
        /// capacity, whatever Length says. The writer is not disposed because disposing it would
        /// close the caller's stream.
        /// </summary>
        public void Write(Stream stream, int offset)
        {
            BinaryWriter w = new BinaryWriter(stream);
            stream.Seek(offset, SeekOrigin.Begin);
            w.Write(Index);
            w.Write(Length);
            w.Write(RecToNextPtr);
            w.Write(m_data);
            w.Flush();
        }
    }

    /// <summary>
    /// Each subclass only fixes the capacity: RecordLayout_37K holds 37000 bytes, for a record of
    /// 37012.
    /// </summary>
    public class RecordLayout_1K : RecordLayout { public RecordLayout_1K() : base(1000) { } }
    public class RecordLayout_3K : RecordLayout { public RecordLayout_3K() : base(3000) { } }
    public class RecordLayout_4K : RecordLayout { public RecordLayout_4K() : base(4000) { } }
    public class RecordLayout_5K : RecordLayout { public RecordLayout_5K() : base(5000) { } }
    public class RecordLayout_7K : RecordLayout { public RecordLayout_7K() : base(7000) { } }
    public class RecordLayout_8K : RecordLayout { public RecordLayout_8K() : base(8000) { } }
    public class RecordLayout_15K : RecordLayout { public RecordLayout_15K() : base(15000) { } }
    public class RecordLayout_17K : RecordLayout { public RecordLayout_17K() : base(17000) { } }
    public class RecordLayout_18K : RecordLayout { public RecordLayout_18K() : base(18000) { } }
    public class RecordLayout_19K : RecordLayout { public RecordLayout_19K() : base(19000) { } }
    public class RecordLayout_20K : RecordLayout { public RecordLayout_20K() : base(20000) { } }
    public class RecordLayout_21K : RecordLayout { public RecordLayout_21K() : base(21000) { } }
    public class RecordLayout_22K : RecordLayout { public RecordLayout_22K() : base(22000) { } }
    public class RecordLayout_23K : RecordLayout { public RecordLayout_23K() : base(23000) { } }
    public class RecordLayout_24K : RecordLayout { public RecordLayout_24K() : base(24000) { } }
    public class RecordLayout_25K : RecordLayout { public RecordLayout_25K() : base(25000) { } }
    public class RecordLayout_26K : RecordLayout { public RecordLayout_26K() : base(26000) { } }
    public class RecordLayout_27K : RecordLayout { public RecordLayout_27K() : base(27000) { } }
    public class RecordLayout_35K : RecordLayout { public RecordLayout_35K() : base(35000) { } }
    public class RecordLayout_37K : RecordLayout { public RecordLayout_37K() : base(37000) { } }

    /// <summary>
    /// Expected order: Open, any number of Read calls, Close, then CleanUp.
    /// </summary>
    public interface IRecordLayoutStructReader
    {
        void Open();
        Bitmap Read(int offset, int filesize, ref string file);
        void Close();
        void CleanUp();
    }

    /// <summary>
    /// Reads one record's image out of the data file. The image bytes are put in a temp file, and
    /// the bitmap is saved beside it as the same name plus ".bmp", which is the file handed back;
    /// the caller deletes both (Paint3dRecord.Dispose, PaintTypeUtility.RemoveTempFiles).
    /// </summary>
    public class RecordLayoutStructReader : IRecordLayoutStructReader
    {
        private readonly string m_path;
        private FileStream m_stream;

        public RecordLayoutStructReader(string path)
        {
            m_path = path;
        }

        public void Open()
        {
            // FileShare.Read lets other readers open the file while this stream is held.
            m_stream = new FileStream(m_path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// filesize is the image's own byte count, not the record capacity. A short read throws, so
        /// a truncated file never yields a partial image.
        /// </summary>
        public Bitmap Read(int offset, int filesize, ref string file)
        {
            byte[] image = new byte[filesize];
            m_stream.Seek(offset + RecordLayout.HeaderSize, SeekOrigin.Begin);
            if (m_stream.Read(image, 0, filesize) != filesize)
                throw new EndOfStreamException("record at " + offset + " is shorter than " + filesize + " bytes");

            // GetTempFileName creates an empty file that receives the raw bytes; the bitmap goes
            // to that name plus ".bmp", for example tmpA1.tmp and tmpA1.tmp.bmp.
            string imageFile = Path.GetTempFileName();
            File.WriteAllBytes(imageFile, image);
            Bitmap bmp;
            using (Image img = Image.FromStream(new MemoryStream(image)))
            {
                // Image.FromStream needs its stream for the image's whole life, so the decoded
                // image is copied into a new Bitmap that does not depend on the MemoryStream.
                bmp = new Bitmap(img);
            }
            file = imageFile + ".bmp";
            bmp.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
            return bmp;
        }

        public void Close()
        {
            // Does nothing if Open was never called.
            if (m_stream != null)
                m_stream.Close();
        }

        public void CleanUp()
        {
            // Only drops the reference without closing the stream, so Close must come first.
            m_stream = null;
        }
    }
}
