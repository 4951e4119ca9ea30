/*
 * Image helpers read a file's bytes into memory, decode them as a bitmap, redraw onto a new bitmap
 * with high-quality GDI+ settings and save the result back over the same path. The encoder is
 * picked by GetCodecInfo from the file extension, at quality 100. ImageStretching keeps the pixel
 * size, ImageResize fits the image into a box through ToAspect, and ConvertImageToRgb redraws into
 * 24-bit RGB. MakeGrayscale returns a gray copy and disposes its input. A tour-type enum, a
 * generic value converter and a recursive control search sit alongside.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Web.UI.WebControls;

/// <summary>
/// The numbers are set explicitly and skip 4, so they are not flag bits: 1 | 2 equals BigGroup.
/// </summary>
public enum TourType
{
    Regular = 1,
    Fixed = 2,
    BigGroup = 3,
    All = 5
}

public static partial class CommonMethods
{
    /// <summary>
    /// Re-encodes the image at its own pixel size. dImage is used only through ToString() as the
    /// path for both reading and writing, so the source file is replaced.
    /// </summary>
    private static void ImageStretching(object dImage)
    {
        System.IO.MemoryStream ms = null;
        try
        {
            byte[] byteBuffer = null;
            // For a missing file GetPictureBits returns null, and the MemoryStream constructor
            // then throws ArgumentNullException before anything is written.
            byteBuffer = GetPictureBits(dImage.ToString());
            // Decoding from a memory copy rather than from the path leaves the file unlocked,
            // which the later Save to that same path needs.
            ms = new System.IO.MemoryStream(byteBuffer);
            System.Drawing.Bitmap bmPhoto = new System.Drawing.Bitmap(ms);
            System.Drawing.Bitmap newImage;
            System.Drawing.Graphics grPhoto;
            System.Drawing.Size dimension;
            dimension = bmPhoto.Size;
            newImage = new System.Drawing.Bitmap(dimension.Width, dimension.Height);
            grPhoto = System.Drawing.Graphics.FromImage(newImage);
            //Fields Improves the quality of image
            grPhoto.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            grPhoto.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            grPhoto.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            grPhoto.DrawImage(bmPhoto, 0, 0, bmPhoto.Width, bmPhoto.Height);

            //Saves the image with the specific encoder and param
            System.Drawing.Imaging.ImageCodecInfo imageCodecInfo = GetCodecInfo(dImage);
            System.Drawing.Imaging.EncoderParameters encoderParams;
            encoderParams = new System.Drawing.Imaging.EncoderParameters();
            encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            newImage.Save(dImage.ToString(), imageCodecInfo, encoderParams);
            newImage.Dispose();
            bmPhoto.Dispose();
        }
        finally
        {
            if (ms != null)
                ms.Dispose();
        }
    }
    /// <summary>
    /// Follows the same flow as ImageStretching, but the size comes from ToAspect with
    /// preventUpscaling false. The image fits inside dWidth by dHeight with its proportions kept,
    /// and a bound of zero or less leaves that side free.
    /// </summary>
    private static void ImageResize(object dImage, int dWidth, int dHeight)
    {
        System.IO.MemoryStream ms = null;
        try
        {
            byte[] byteBuffer = null;
            byteBuffer = GetPictureBits(dImage.ToString());
            ms = new System.IO.MemoryStream(byteBuffer);
            System.Drawing.Bitmap bmPhoto = new System.Drawing.Bitmap(ms);
            System.Drawing.Graphics grPhoto;
            System.Drawing.Size aspect;
            System.Drawing.Bitmap newImage;
            aspect = ToAspect(new Size(bmPhoto.Width, bmPhoto.Height), dWidth, dHeight, false);
            // ToAspect gives 0x0 when both bounds are zero or less, and truncation can give 0 for
            // a very thin image. Bitmap rejects zero sizes, so each side is raised to at least 1.
            if (aspect.Width < 1)
                aspect.Width = 1;
            if (aspect.Height < 1)
                aspect.Height = 1;
            newImage = new System.Drawing.Bitmap(aspect.Width, aspect.Height);
            grPhoto = System.Drawing.Graphics.FromImage(newImage);
            //Fields Improves the quality of image
            grPhoto.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            grPhoto.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            grPhoto.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            grPhoto.DrawImage(bmPhoto, 0, 0, aspect.Width, aspect.Height);

            //Saves the image with the specific encoder and param
            System.Drawing.Imaging.ImageCodecInfo imageCodecInfo = GetCodecInfo(dImage);
            System.Drawing.Imaging.EncoderParameters encoderParams;
            encoderParams = new System.Drawing.Imaging.EncoderParameters();
            encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            newImage.Save(dImage.ToString(), imageCodecInfo, encoderParams);
            newImage.Dispose();
            bmPhoto.Dispose();
        }
        finally
        {
            if (ms != null)
                ms.Dispose();
        }
    }
    /// <summary>
    /// Returns the whole file as bytes, or null when the path does not exist.
    /// </summary>
    public static byte[] GetPictureBits(string filePath)
    {
        byte[] fileBytes = null;
        if (File.Exists(filePath))
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                int length = (int)fs.Length;
                fileBytes = new byte[length];
                fs.Read(fileBytes, 0, length);
                fs.Close();
            }
        }
        return fileBytes;
    }
    /// <summary>
    /// With both bounds positive it compares the box's width/height ratio with the image's. With
    /// one bound it scales by that bound alone, and with neither it returns 0x0. Casts to int
    /// truncate.
    /// </summary>
    private static Size ToAspect(Size initial, int maxWidth, int maxHeight, bool preventUpscaling)
    {
        Size finalSize = new Size();
        double? ratio = null;
        double initialRatio = (double)initial.Width / (double)initial.Height;
        // A ratio exists only when both bounds are positive.
        if (maxWidth > 0 && maxHeight > 0)
            ratio = (double)maxWidth / (double)maxHeight;
        if (!ratio.HasValue)
        {
            // Example: 800x600 with maxWidth 400 and maxHeight 0 gives 400 by 600*0.5 = 300.
            if (maxWidth > 0)
            {
                finalSize.Width = maxWidth;
                finalSize.Height = (int)(initial.Height * ((double)maxWidth / (double)initial.Width));
            }
            else if (maxHeight > 0)
            {
                finalSize.Width = (int)(initial.Width * ((double)maxHeight / (double)initial.Height));
                finalSize.Height = maxHeight;
            }
        }
        else if (ratio > initialRatio && preventUpscaling)
        {
            finalSize.Width = maxWidth;
            finalSize.Height = (int)(initial.Height * ((double)maxWidth / (double)initial.Width));
        }
        else if (ratio < initialRatio && preventUpscaling)
        {
            finalSize.Width = (int)(initial.Width * ((double)maxHeight / (double)initial.Height));
            finalSize.Height = maxHeight;
        }
        else if (ratio > initialRatio)
        {
            finalSize.Width = (int)(initial.Width * ((double)maxHeight / (double)initial.Height));
            finalSize.Height = maxHeight;
        }
        else if (ratio < initialRatio)
        {
            finalSize.Width = maxWidth;
            finalSize.Height = (int)(initial.Height * ((double)maxWidth / (double)initial.Width));
        }
        else if (ratio == initialRatio)
        {
            finalSize.Width = maxWidth;
            finalSize.Height = maxHeight;
        }

        return finalSize;
    }
    /// <summary>
    /// Maps the text after the last dot to a MIME type, then walks the installed decoders for the
    /// first one whose MimeType matches ignoring case. Any exception yields null.
    /// </summary>
    private static System.Drawing.Imaging.ImageCodecInfo GetCodecInfo(object filename)
    {
        try
        {
            string extension;
            System.Drawing.Imaging.ImageCodecInfo codec;
            System.Drawing.Imaging.ImageCodecInfo[] codecs;
            int count;
            bool valid;
            extension = "";
            if (filename != null)
            {
                extension = filename.ToString();
                // A leading dot works too: ".png" from Path.GetExtension becomes "png".
                if (extension.Contains(".") == true)
                    extension = extension.Substring(extension.LastIndexOf('.') + 1);
                else
                    extension = "";
            }
            else
                extension = "image/bmp";
            // Matching uses Contains on the upper-cased text and runs in this order, so
            // "photo.JPG" becomes image/jpeg. A null name, no dot or an unknown extension all end
            // as image/bmp.
            if (extension.ToUpper().Contains("JPG") == true || extension.ToUpper().Contains("JPEG") == true)
                extension = "image/jpeg";
            else if (extension.ToUpper().Contains("BMP") == true || extension.ToUpper().Contains("BITMAP") == true)
                extension = "image/bmp";
            else if (extension.ToUpper().Contains("GIF") == true)
                extension = "image/gif";
            else if (extension.ToUpper().Contains("PNG") == true)
                extension = "image/png";
            else if (extension.ToUpper().Contains("ICO") == true)
                extension = "image/icon";
            else if (extension.ToUpper().Contains("TIF") == true)
                extension = "image/tiff";
            else
                extension = "image/bmp";
            codec = null;
            codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
            valid = false;
            count = 0;
            // codec is set before each comparison, so when nothing matches it still holds the last
            // decoder examined, and that is returned.
            while (valid != true && count < codecs.Length)
            {
                codec = codecs[count];
                valid = (string.Compare(codec.MimeType, extension, StringComparison.CurrentCultureIgnoreCase) == 0);
                count += 1;
            }
            return codec;
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// Gives a gray copy of the bitmap, weighting red, green and blue as the eye does. The bitmap
    /// passed in is disposed, so callers keep only the returned one.
    /// </summary>
    private static Bitmap MakeGrayscale(Bitmap original)
    {
        Bitmap grayscale = new Bitmap(original.Width, original.Height);
        using (Graphics canvas = Graphics.FromImage(grayscale))
        using (ImageAttributes attributes = new ImageAttributes())
        {
            // Row n holds the weights source channel n gives to output red, green and blue. Pure
            // red (255,0,0) becomes about 76 in every channel, the alpha row copies alpha and the
            // last row adds no offset.
            attributes.SetColorMatrix(new ColorMatrix(new float[][]
            {
                new float[] { .3f, .3f, .3f, 0, 0 },
                new float[] { .59f, .59f, .59f, 0, 0 },
                new float[] { .11f, .11f, .11f, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 }
            }));
            canvas.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
        }
        original.Dispose();
        return grayscale;
    }
    /// <summary>
    /// Rewrites the image file in place as 24-bit RGB (CMYK images among others), keeping the
    /// format its extension names, at quality 100.
    /// </summary>
    private static void ConvertImageToRgb(string absolutePath)
    {
        // The file is read into memory first so the bitmap does not hold it open during the save.
        using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(absolutePath)))
        using (Bitmap original = new Bitmap(ms))
        using (Bitmap rgb = new Bitmap(original.Width, original.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
        {
            // Drawing onto the 24bpp target makes GDI+ convert the pixels and drops any alpha.
            using (Graphics canvas = Graphics.FromImage(rgb))
            {
                canvas.DrawImage(original, 0, 0, original.Width, original.Height);
            }
            EncoderParameters encoderParams = new EncoderParameters();
            encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            // The extension comes with its dot, which GetCodecInfo strips.
            rgb.Save(absolutePath, GetCodecInfo(Path.GetExtension(absolutePath)), encoderParams);
        }
    }
    /// <summary>
    /// Convert.ChangeType with a null provider uses the current culture, so
    /// ModifyValue&lt;int&gt;("42") gives 42. An input that cannot be converted throws instead of
    /// giving a default.
    /// </summary>
    public static T ModifyValue<T>(object value)
    {
        return (T)System.Convert.ChangeType(value, typeof(T), null);
    }
    public static System.Web.UI.Control FindControlRecursive(Control Root, string ID)
    {
        // Searches Root and every control below it by ID, and returns null when nothing matches.
        return FindControlRecursive(Root, ID, false);
    }
}
