/*
 * Two lookup tables map paint-related enum values to integer codes, and a record class loads one
 * paint image from `PaintTypeUtility` and cleans up its files. `MODCodes` and `PaintTypeCodes`
 * share one pattern. The static `Instance` getter builds a private data object once under a lock,
 * fills its `Hashtable` through `Initialize`, and wraps it. `Item` then forwards every key to that
 * shared table. `Paint3dRecord` keeps the identifiers and masks it was given and clones the bitmap
 * returned by `ReadData`. Its `Dispose` deletes the bitmap's file and a companion file, retrying
 * for a short time.
 */
using Rallato.Common.Mouth;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace Rallato.Shared.Nondb.PaintType
{
    public class MODCodes : IDisposable
    {
        /// <summary>
        /// Shared by every `MODCodes` object, whichever constructor created it; it stays null until
        /// `Instance` is first read.
        /// </summary>
        private static volatile MODCodesData m_instance;
        private static object m_syncroot = new object();
        /// <summary>
        /// Cached wrapper that `Instance` hands out; only the getter and its lock assign it.
        /// </summary>
        private static volatile MODCodes m_binstance;

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the wrapper exists, and both
        /// fields are volatile so another thread sees them fully assigned.
        /// </summary>
        public static MODCodes Instance
        {
            get
            {
                if (m_binstance == null)
                {
                    lock (m_syncroot)
                    {
                        // The data object is tested separately, so the table is built and filled
                        // at most once even when the wrapper is created under the lock.
                        if (m_instance == null)
                        {
                            m_instance = new MODCodesData();
                            m_instance.Initialize();
                        }
                        m_binstance = new MODCodes(m_instance);
                    }
                }
                return m_binstance;
            }
        }

        /// <summary>
        /// An object made here never touches the shared table, so its `Item` works only after
        /// `Instance` has been read at least once.
        /// </summary>
        public MODCodes()
        {
        }

        /// <summary>
        /// Stores the table in the static field, so it is shared by all objects, not held per
        /// instance.
        /// </summary>
        private MODCodes(MODCodesData data)
        {
            MODCodes.m_instance = data;
        }
        ~MODCodes()
        {
        }

        /// <summary>
        /// Only suppresses the empty finalizer; there are no resources to release.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the code stored for `key`, or null when the key is absent, as a `Hashtable`
        /// indexer does.
        /// </summary>
        public object Item(object key)
        {
            return m_instance.Item(key);
        }
    }
    /// <summary>
    /// Holds the table behind `MODCodes`; `Item` returns null until `Initialize` or the `Data`
    /// setter provides a table.
    /// </summary>
    internal class MODCodesData : IDisposable
    {
        private Hashtable data;
        public MODCodesData()
        {
        }

        ~MODCodesData()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public void Initialize()
        {
            // A fresh table on each call keeps a repeated `Initialize` from failing on duplicate
            // keys. `Hashtable.Add` still throws if two of the listed enum members are equal.
            data = new Hashtable();

            // Add items
            data.Add(EPaint2DSurfMaskFlags.MaskMesial, 1);
            // Each flag maps to the next power of two, one bit apiece. For example, `MaskDistal`
            // gives 4, binary 100.
            data.Add(EPaint2DSurfMaskFlags.MaskOcclusal, 2);
            data.Add(EPaint2DSurfMaskFlags.MaskDistal, 4);
            data.Add(EPaint2DSurfMaskFlags.MaskLabial, 8);
            data.Add(EPaint2DSurfMaskFlags.MaskLingual, 16);
            data.Add(EPaint2DSurfMaskFlags.MaskFace, 32);
            data.Add(EPaint2DSurfMaskFlags.GINGIVAL_MASK, 64);
            data.Add(EPaint2DSurfMaskFlags.MaskBuccal, 128);
            data.Add(EPaint2DSurfMaskFlags.Leveled_Bleeding_MASK, 256);
            data.Add(EPaint2DSurfMaskFlags.PocketDepth_MASK, 512);
            data.Add(EPaint2DSurfMaskFlags.Perio_BOP_MASK, 1024);
            data.Add(EPaint2DSurfMaskFlags.Furcation_MASK, 2048);
            data.Add(EPaint2DSurfMaskFlags.Mobility_MASK, 4096);
            data.Add(EPaint2DSurfMaskFlags.MaskPlaque, 8192);
            data.Add(EPaint2DSurfMaskFlags.MaskCalculus, 16384);
            data.Add(EPaint2DSurfMaskFlags.MaskSuppuration, 32768);

        }


        /// <summary>
        /// Returns a new list of six chars each time, so callers may change it freely; it does not
        /// read the table.
        /// </summary>
        public static ArrayList GetAllSurfaceMasks()
        {
            ArrayList _list = new ArrayList();
            _list.Add('M');
            _list.Add('O');
            _list.Add('D');
            _list.Add('L');
            _list.Add('F');
            _list.Add('5');


            return _list;
        }
        /// <summary>
        /// Keys are boxed enum values, so a plain int key such as 2 does not find `MaskOcclusal`,
        /// because a boxed enum never equals a boxed int.
        /// </summary>
        public object Item(object key)
        {
            if (data != null)
                return data[key];
            else
                return null;
        }

        /// <summary>
        /// The setter replaces the whole table, and null makes every `Item` call return null.
        /// </summary>
        public Hashtable Data
        {
            get { return data; }
            set { data = value; }
        }
    }


    /// <summary>
    /// Holds one paint entry, the bitmap read for it and the file that `ReadData` reports. Dispose
    /// it to release the bitmap and remove that file.
    /// </summary>
    public class Paint3dRecord : IDisposable
    {
        private short m_toothImageId;
        private short m_paintId;
        private short m_surfacesBitMask1;
        private short m_surfacesBitMask2;
        private short m_surfacesBitMask3;
        private short m_dataSize;
        private Bitmap m_data;
        private string m_file;
        private short m_status;
        private bool m_retrievesuccess;

        public Paint3dRecord()
        {
        }

        public Paint3dRecord(
            short toothImageId,
            short paintId,
            short surfacesBitMask1,
            short surfacesBitMask2,
            short surfacesBitMask3,
            short status)
        {
            Load(toothImageId, paintId, surfacesBitMask1, surfacesBitMask2, surfacesBitMask3, status);
        }

        /// <summary>
        /// Stores the arguments, then tries to fetch the image. It never throws: any exception from
        /// the fetch or the clone is swallowed and recorded in `Success` and `DataSize`.
        /// </summary>
        void Load(short toothImageId,
            short paintId,
            short surfacesBitMask1,
            short surfacesBitMask2,
            short surfacesBitMask3,
            short status)
        {
            m_toothImageId = toothImageId;
            m_paintId = paintId;
            m_status = status;
            m_surfacesBitMask1 = surfacesBitMask1;
            m_surfacesBitMask2 = surfacesBitMask2;
            m_surfacesBitMask3 = surfacesBitMask3;

            PaintTypeUtility _ptu = PaintTypeUtility.Instance;
            // The raw short masks are reinterpreted as flag values, one cast per mask, with no
            // check that the bits name defined flags.
            EPaint2DSurfMaskFlags f1 = (EPaint2DSurfMaskFlags)surfacesBitMask1;
            EPaint2DSurfMaskFlags f2 = (EPaint2DSurfMaskFlags)surfacesBitMask2;
            EPaint2DSurfMaskFlags f3 = (EPaint2DSurfMaskFlags)surfacesBitMask3;

            // get data
            try
            {
                // `ReadData` fills `m_file` through `ref`. The clone gives this record its own
                // bitmap, and `Dispose` later frees that copy.
                m_data = (Bitmap)_ptu.ReadData(
                        m_toothImageId,
                        m_paintId,
                        f1,
                        f2,
                        f3,
                        ref m_file).Clone();

                // `DataSize` is a marker, not a byte count: `short.MaxValue` after a good read and
                // `short.MinValue` after a failed one.
                m_dataSize = short.MaxValue;
                m_retrievesuccess = true;
            }
            catch
            {  // no data in database for requested fields, ignore
                // `m_file` keeps whatever `ReadData` assigned before it threw, possibly nothing.
                m_data = null;
                m_dataSize = short.MinValue;
                m_retrievesuccess = false;
            }
        }
        #region properties

        public short ToothImageId
        {
            get { return m_toothImageId; }
            set { m_toothImageId = value; }
        }

        public short PaintId
        {
            get { return m_paintId; }
            set { m_paintId = value; }
        }

        public short SurfacesBitMask1
        {
            get { return m_surfacesBitMask1; }
            set { m_surfacesBitMask1 = value; }
        }

        public short SurfacesBitMask2
        {
            get { return m_surfacesBitMask2; }
            set { m_surfacesBitMask2 = value; }
        }
        public short SurfacesBitMask3
        {
            get { return m_surfacesBitMask3; }
            set { m_surfacesBitMask3 = value; }
        }

        public short DataSize
        {
            get { return m_dataSize; }
            set { m_dataSize = value; }
        }

        public Bitmap Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public string File
        {
            get { return m_file; }
            set { m_file = value; }
        }

        public short ChartStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public bool Success
        {
            get { return m_retrievesuccess; }
            set { m_retrievesuccess = value; }
        }
        #endregion

        /// <summary>
        /// Frees the cloned bitmap first so the file is less likely to be locked. Then it tries
        /// `CleanUp` once, and on failure up to ten more times 50 ms apart, about half a second at
        /// most.
        /// </summary>
        public void Dispose()
        {
            if (m_data != null)
                m_data.Dispose();
            if (!CleanUp())
            {
                // try cleanup up to 10 times every 50 ms until succeed
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(50);

                    if (CleanUp())
                        break;
                }
            }
        }

        /// <summary>
        /// Deletes `m_file` and then the same name with every `.bmp` removed. For example, `a.bmp`
        /// deletes `a.bmp`, then `a`. Any exception turns into false.
        /// </summary>
        private bool CleanUp()
        {
            try
            {
                System.IO.File.Delete(m_file);
                // `m_file` is overwritten here, so a retry after the second delete fails works
                // only on the stripped name.
                m_file = m_file.Replace(".bmp", null);
                System.IO.File.Delete(m_file);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }


    /// <summary>
    /// Lookup of paint type codes
    /// </summary>
    public class PaintTypeCodes : IDisposable
    {
        /// <summary>
        /// Same shared-table pattern as `MODCodes`, with the same double-checked `Instance` getter.
        /// </summary>
        private static volatile PaintTypeCodesData m_instance;
        private static object m_syncroot = new object();
        private static volatile PaintTypeCodes m_binstance;


        public static PaintTypeCodes Instance
        {
            get
            {
                if (m_binstance == null)
                {
                    lock (m_syncroot)
                    {
                        if (m_instance == null)
                        {
                            m_instance = new PaintTypeCodesData();
                            m_instance.Initialize();
                        }
                        m_binstance = new PaintTypeCodes(m_instance);
                    }
                }
                return m_binstance;
            }
        }

        /// <summary>
        /// As with `MODCodes`, `Item` on an object made here depends on `Instance` having been read
        /// first.
        /// </summary>
        public PaintTypeCodes()
        {
        }
        private PaintTypeCodes(PaintTypeCodesData data)
        {
            PaintTypeCodes.m_instance = data;
        }
        ~PaintTypeCodes()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Returns the code for an `EPaintType` key, or null if the key is absent; boxed ints do
        /// not match the enum keys.
        /// </summary>
        public object Item(object key)
        {

            return m_instance.Item(key);
        }
    }

    /// <summary>
    /// Holds the table behind `PaintTypeCodes`; `Item` returns null until `Initialize` runs.
    /// </summary>
    internal class PaintTypeCodesData : IDisposable
    {
        private Hashtable data;

        public PaintTypeCodesData()
        {
        }

        ~PaintTypeCodesData()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #region methods

        public void Initialize()
        {
            // Codes run from 0 to 46 in listing order, one per enum member. `Hashtable.Add` throws
            // if two listed members are equal.
            data = new Hashtable();

            data.Add(EPaintType._PT_NONE, 0);  // Paint Mode
            data.Add(EPaintType._PT_GRASP_EYETOOTH, 1);  // Tooth Anomalies
            data.Add(EPaintType._PT_GRASP_MESIALROTATED, 2);  // Tooth Anomalies
            data.Add(EPaintType._PT_GRASP_DISTALROTATED, 3);  // Tooth Anomalies
            data.Add(EPaintType._PT_GRASP_LINGUAL, 4);  // Tooth Anomalies
            data.Add(EPaintType._PT_GRASP_LACKING, 5);  // Tooth Anomalies
            data.Add(EPaintType._PT_GRASP_SUPPLEMENTAL, 6);  // Tooth Anomalies
            data.Add(EPaintType._PT_CANINE_INDENTATION_LTR, 7);  // Tooth Anomalies
            data.Add(EPaintType._PT_PARTIAL_ERUPTION, 8);  // Tooth Anomalies
            data.Add(EPaintType._PT_POST_FILL, 9);  // Paths & Buildups
            data.Add(EPaintType._PT_POST_CROWN, 10); // Paths & Buildups
            data.Add(EPaintType._PT_POST_FILL_RCT, 11); // Paths & Buildups
            data.Add(EPaintType._PT_POST_FILL_CROWN, 12); // Paths & Buildups
            data.Add(EPaintType._PT_POST_CROWN_RCT, 13); // Paths & Buildups
            data.Add(EPaintType._PT_POST_CROWN_RCT_CROWN, 14); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_OPEN, 15);  // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_CLOSED, 16); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_OPEN_CROWN, 17); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_CLOSED_CROWN, 18); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_OPEN_RCT, 19); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_CLOSED_RCT, 20); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_OPEN_RCT_CROWN, 21); // Paths & Buildups
            data.Add(EPaintType._PT_INLAY_ONLAY_POST_CLOSED_RCT_CROWN, 22); // Paths & Buildups
            data.Add(EPaintType._PT_PASSIVE_PATH, 23); // Paths & Buildups
            data.Add(EPaintType._PT_SPONGEABLE_PATH, 24); // Paths & Buildups
            data.Add(EPaintType._PT_PASSIVE_ORTHO_PATH, 25); // Paths & Buildups
            data.Add(EPaintType._PT_SPONGEABLE_ORTHO_PATH, 26); // Paths & Buildups
            data.Add(EPaintType._PT_PRIMARYTOSECTWITHINGAP, 27); // Paths & Buildups
            data.Add(EPaintType._PT_PRIMARYTOSECOVERLAP, 28); // Paths & Buildups
            data.Add(EPaintType._PT_PRIMARY_FARTHEST, 29); // Paths & Buildups
            data.Add(EPaintType._PT_PRIMARY_NEXT_FARTHEST, 30); // Paths & Buildups
            data.Add(EPaintType._PT_PRIMARY_CLOSEST, 31); // Paths & Buildups
            data.Add(EPaintType._PT_PRIMARY_NEXT_CLOSEST, 32); // Paths & Buildups
            data.Add(EPaintType._PT_SECONDARY_FARTHEST, 33); // Paths & Buildups
            data.Add(EPaintType._PT_SECONDARY_NEXT_FARTHEST, 34); // Paths & Buildups
            data.Add(EPaintType._PT_SECONDARY_CLOSEST, 35); // Paths & Buildups
            data.Add(EPaintType._PT_SECONDARY_NEXT_CLOSEST, 36); // Paths & Buildups
            data.Add(EPaintType._PT_DECIDUOUS_CROWN, 37); // Obturations
            data.Add(EPaintType._PT_PERMANENT_CROWN, 38); // Obturations
            data.Add(EPaintType._PT_CROWN_BILATERAL_SPACE, 39); // Obturations
            data.Add(EPaintType._PT_BRIDGE_THREE, 40); // Obturations
            data.Add(EPaintType._PT_BRIDGE_FOUR, 41); // Obturations
            data.Add(EPaintType._PT_BRIDGE_FIVE, 42); // Obturations
            data.Add(EPaintType._PT_BRIDGE_THREE_RCT, 43); // Obturations
            data.Add(EPaintType._PT_BRIDGE_FOUR_RCT, 44); // Obturations
            data.Add(EPaintType._PT_BRIDGE_XXMD, 45); // Obturations
            data.Add(EPaintType._PT_BRIDGE_XXDM, 46); // Obturations
        }

        /// <summary>
        /// Null-safe lookup: with no table yet it returns null instead of throwing.
        /// </summary>
        public object Item(object key)
        {
            if (data != null)
                return data[key];
            else
                return null;
        }

        #endregion
    }
}
