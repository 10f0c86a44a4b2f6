/*
 * Builds small PNG images on disk, has PaintTypeUtility pack them into PaintTypesBitmap.dat under
 * a temporary install folder, then reads them back by number, paint type and mask flags and
 * compares pixels. The install folder reaches the utility only through the General/ExePath value
 * written to the local machine hive, so that value and the image files must exist before
 * WriteAllData runs. ReadData and Paint3dRecord each hand out a temporary .bmp beside an
 * extensionless copy, and the test checks that RemoveTempFiles or disposing the record deletes
 * both.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Rallato.Common.Mouth;
using Rallato.Shared.Nondb;
using Rallato.Shared.Nondb.PaintType;
using Xunit;

namespace Rallato.Tests
{
    public class PaintTypeTests
    {
        // WriteAllData lists this fixed folder; here it is a folder of that literal name in the
        // current directory, and each name starts with a backslash so that the part after the
        // last backslash is the Windows file name. Mono opens the listed paths with the
        // backslashes mapped, so each image is also saved where that mapped path points.
        private const string Source = @"F:\3D\AllPaintTypes";

        /// <summary>
        /// Seed 0 paints every pixel red, which compresses to a small PNG; any other seed fills the
        /// image with reproducible random noise that barely compresses, so a larger size gives a
        /// larger file. The bitmap is returned undisposed so the test can compare against the
        /// pixels it wrote.
        /// </summary>
        private static Bitmap MakePng(string name, int size, int seed, int length = 0)
        {
            Random random = new Random(seed);
            Bitmap bmp = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            for (int x = 0; x < size; x++)
                for (int y = 0; y < size; y++)
                    bmp.SetPixel(x, y, seed == 0 ? Color.Red : Color.FromArgb(255, random.Next(256), random.Next(256), random.Next(256)));
            // For "\PERM_BACK,PIT6,.png" the two targets are
            // "F:\3D\AllPaintTypes/\PERM_BACK,PIT6,.png" and
            // "F:/3D/AllPaintTypes/PERM_BACK,PIT6,.png".
            foreach (string file in new[] { Source + "/" + name, "F:/3D/AllPaintTypes/" + name.TrimStart('\\') })
            {
                bmp.Save(file, ImageFormat.Png);
                // Zeros after the end of the PNG make an image of exactly a record's capacity.
                if (length > 0)
                    using (FileStream fs = File.OpenWrite(file)) fs.SetLength(length);
            }
            return bmp;
        }

        private static void AssertSamePixels(Bitmap expected, Bitmap actual)
        {
            // Sizes are checked first so the pixel loop never reads outside actual; colors are
            // compared as ARGB integers because Color equality also weighs whether a color is
            // named, and Color.Red would not equal the same value read back.
            Assert.Equal(expected.Size, actual.Size);
            for (int x = 0; x < expected.Width; x++)
                for (int y = 0; y < expected.Height; y++)
                    Assert.Equal(expected.GetPixel(x, y).ToArgb(), actual.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void ImagesArePackedAndFoundAgain()
        {
            // A fresh GUID folder keeps runs apart, and the trailing slash lets file names be
            // appended directly.
            string install = Path.Combine(Path.GetTempPath(), "paint-" + Guid.NewGuid().ToString("N")) + "/";
            RegFuncs.WriteAppSettings("General", "ExePath", install, true);
            Directory.CreateDirectory(Source);
            Directory.CreateDirectory("F:/3D/AllPaintTypes");
            Bitmap surface = MakePng(@"\PERM_BACK_SOLID,SURFACERESTORATION,MO.png", 8, 0, 1000);
            Bitmap crown = MakePng(@"\PRIM_FRONT,CROWNSOLID,.png", 20, 1);
            Bitmap sealant = MakePng(@"\PERM_LEFT,SEALANT,O.png", 36, 2);
            Bitmap pit = MakePng(@"\PERM_BACK,PIT6,.png", 12, 3);
            MakePng(@"\PERM_LEFT,SEALANT,M.png", 8, 4, 40000);
            MakePng(@"\PERM_BACK_SOLID,SURFACERESTORATION,MOD.PNG", 8, 0);
            // These asserts check only the fixtures: between them the generated files must fall
            // below, at, between and above the sizes the packing relies on, which depends on how
            // well each image compresses.
            long[] sizes = Array.ConvertAll(Directory.GetFiles(Source, "*.png"), f => new FileInfo(f).Length);
            Assert.Contains(sizes, s => s < 1000);
            Assert.Contains(sizes, s => s == 1000);
            Assert.Contains(sizes, s => s > 1000 && s < 3000);
            Assert.Contains(sizes, s => s > 3000);

            PaintTypeUtility ptu = PaintTypeUtility.Instance;
            ptu.WriteAllData();
            // Either join form is accepted, since the install folder ends in "/" and the data file
            // name may be appended with a backslash.
            Assert.True(File.Exists(Path.Combine(install, "PaintTypesBitmap.dat")) || File.Exists(install + @"\PaintTypesBitmap.dat"));

            string file = null;
            EPaint2DSurfMaskFlags none = 0;
            // The surface file was padded to 1000 bytes yet still decodes to the same 8 by 8 red
            // pixels; file receives the path of the temporary .bmp.
            AssertSamePixels(surface, ptu.ReadData(3, (int)EPaintType.kPainttypeData2DRestorasurf, EPaint2DSurfMaskFlags.kM | EPaint2DSurfMaskFlags.kO, none, none, ref file));
            Assert.EndsWith(".bmp", file);
            Assert.True(File.Exists(file) && File.Exists(file.Replace(".bmp", null)));
            // The path is handed back through AddBitmap before RemoveTempFiles, which then deletes
            // both the .bmp and the extensionless copy.
            ptu.AddBitmap(file);
            ptu.RemoveTempFiles();
            Assert.False(File.Exists(file) || File.Exists(file.Replace(".bmp", null)));

            AssertSamePixels(crown, ptu.ReadData(36, (int)EPaintType.kPainttypeDataCrownsolid, none, none, none, ref file));
            AssertSamePixels(sealant, ptu.ReadData(5, (int)EPaintType.kPainttypeDataSealant, EPaint2DSurfMaskFlags.kO, none, none, ref file));
            // A miss raises a plain Exception whose message is exactly "data not found"; both the
            // type and the message are checked.
            Exception notFound = Assert.Throws<Exception>(() => ptu.ReadData(12, (int)EPaintType.kPainttypeDataSealant, EPaint2DSurfMaskFlags.kO, none, none, ref file));
            Assert.Equal("data not found", notFound.Message);
            // No record holds an image over 37000 bytes, so it is not found rather than read wrongly.
            notFound = Assert.Throws<Exception>(() => ptu.ReadData(5, (int)EPaintType.kPainttypeDataSealant, EPaint2DSurfMaskFlags.kM, none, none, ref file));
            Assert.Equal("data not found", notFound.Message);
            // An extra mask flag or another number must also throw: the M,O image does not answer
            // for M|O|D, and the crown image does not answer for 53.
            Assert.Throws<Exception>(() => ptu.ReadData(3, (int)EPaintType.kPainttypeData2DRestorasurf, EPaint2DSurfMaskFlags.kM | EPaint2DSurfMaskFlags.kO | EPaint2DSurfMaskFlags.kD, none, none, ref file));
            Assert.Throws<Exception>(() => ptu.ReadData(53, (int)EPaintType.kPainttypeDataCrownsolid, none, none, none, ref file));

            // unchecked((short)0x8000) is -32768. On success DataSize reads short.MaxValue, and
            // the temporary file exists only while the record lives; Dispose removes it together
            // with its extensionless copy.
            using (Paint3dRecord record = new Paint3dRecord(2, (short)EPaintType.kPainttypeData2DRestorasurf, unchecked((short)0x8000), 0, 0, 1))
            {
                Assert.True(record.Success);
                Assert.Equal(short.MaxValue, record.DataSize);
                AssertSamePixels(pit, record.Data);
                file = record.File;
                Assert.True(File.Exists(file));
            }
            Assert.False(File.Exists(file) || File.Exists(file.Replace(".bmp", null)));

            // A paint type that was never packed gives Success false and DataSize short.MinValue
            // instead of throwing.
            using (Paint3dRecord missing = new Paint3dRecord(2, (short)EPaintType.kPainttypeDataFracture, 0, 0, 0, 1))
            {
                Assert.False(missing.Success);
                Assert.Equal(short.MinValue, missing.DataSize);
            }
        }
    }
}
