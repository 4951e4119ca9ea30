using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

public static partial class CommonMethods
{
    /// <summary>
    /// Gets the resized image path. The method checks to see if a resized version of the image has already been cached on disk. If the cached image does not exist, the method creates a new resized version of the image, based on the arguments of the method.
    /// </summary>
    /// <param name="originalPath">The original image path.</param>
    /// <param name="width">The width of the resized image.</param>
    /// <param name="height">The height of the resized image.</param>
    /// <returns>A virtual (relative) path to the resized image.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetResizedImagePath(string originalPath, int width, int height)
    {
        // A non-positive dimension disables centering, because centering needs both width and
        // height.
        if (width <= 0 || height <= 0)
        {
            return GetResizedImagePath(originalPath, width, height, false);
        }

        return GetResizedImagePath(originalPath, width, height, true);
    }

    /// <summary>
    /// Gets the resized image path. The method checks to see if a resized version of the image has already been cached on disk. If the cached image does not exist, the method creates a new resized version of the image, based on the arguments of the method.
    /// </summary>
    /// <param name="originalPath">The original image path.</param>
    /// <param name="width">The width of the resized image.</param>
    /// <param name="height">The height of the resized image.</param>
    /// <param name="center">Whether the image should be resized based on its center point.</param>
    /// <returns>A virtual (relative) path to the resized image.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetResizedImagePath(string originalPath, int width, int height, bool center)
    {
        return GetResizedImagePath(originalPath, width, height, center, false);
    }

    /// <summary>
    /// Gets the resized image path.  The method checks to see if a resized version of the image has already been cached on disk. If the cached image does not exist, the method creates a new resized version of the image, based on the arguments of the method.
    /// </summary>
    /// <param name="originalPath">The original image path.</param>
    /// <param name="width">The width of the resized image.</param>
    /// <param name="height">The height of the resized image.</param>
    /// <param name="center">Whether the image should be resized based on its center point.</param>
    /// <param name="grayscale">Whether the image should be converted to grayscale.</param>
    /// <returns>A virtual (relative) path to the resized image.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetResizedImagePath(string originalPath, int width, int height, bool center, bool grayscale)
    {
        if (string.IsNullOrEmpty(originalPath))
        {
            return string.Empty;
        }

        // Absolute URLs are only handled when they point at the host of the current request. Any
        // other host, or a call with no request, returns the URL unchanged.
        if (Regex.IsMatch(originalPath.ToLower(), @"^https?://"))
        {
            if (HttpContext.Current == null)
            {
                return originalPath;
            }

            Match requestMatch = Regex.Match(HttpContext.Current.Request.Url.ToString().ToLower(), @"^(https?://)([^/:]+)");
            Match pathMatch = Regex.Match(originalPath.ToLower(), @"^(https?://)([^/:]+)");
            if (requestMatch.Groups[2].Value != pathMatch.Groups[2].Value)
            {
                return originalPath;
            }

            // Removes the scheme and the host (with any port), in whatever case they are written,
            // leaving a root-relative path for MapPath.
            originalPath = Regex.Replace(originalPath, @"^https?://[^/]*", "", RegexOptions.IgnoreCase);
        }

        // A zero dimension means it follows the aspect ratio, so at least one must be given.
        if (width == 0 && height == 0)
        {
            throw new Exception("Width and height cannot both be zero.");
        }

        if (center && (width == 0 || height == 0))
        {
            throw new Exception("Width and height are both required when centering the image.");
        }

        string resizedVirtualPath = string.Empty;
        string inputAbsolutePath = HostingEnvironment.MapPath(originalPath);
        // A missing original yields an empty path rather than an exception.
        if (!File.Exists(inputAbsolutePath))
        {
            return string.Empty;
        }

        string inputDirectory = Path.GetDirectoryName(inputAbsolutePath);
        string inputFilename = Path.GetFileNameWithoutExtension(inputAbsolutePath);
        string extension = Path.GetExtension(inputAbsolutePath);

        string widthString = string.Empty;
        if (width != 0)
        {
            widthString = "_w" + width.ToString();
        }

        string heightString = string.Empty;
        if (height != 0)
        {
            heightString = "_h" + height.ToString();
        }

        string centerString = string.Empty;
        if (center)
        {
            centerString = "_center";
        }

        string grayscaleString = string.Empty;
        if (grayscale)
        {
            grayscaleString = "_gray";
        }

        // The cache file name encodes every option. Example: photo.jpg at 200x100 centered becomes
        // resized/photo_w200_h100_center.jpg beside the original.
        string resizedAbsolutePath = string.Format(
            "{0}{7}resized{7}{1}{2}{3}{4}{5}{6}",
            inputDirectory,
            inputFilename,
            widthString,
            heightString,
            centerString,
            grayscaleString,
            extension,
            Path.DirectorySeparatorChar
        );

        string virtualDirectory = VirtualPathUtility.GetDirectory(originalPath);
        string originalFilename = VirtualPathUtility.GetFileName(originalPath);
        string originalExtension = VirtualPathUtility.GetExtension(originalPath);
        originalFilename = originalFilename.Substring(0, originalFilename.Length - originalExtension.Length);

        // The virtual path is built with the same suffixes as the absolute path, so the cache
        // check on disk and the returned URL point to the same file.
        resizedVirtualPath = string.Format(
            "{0}resized/{1}{2}{3}{4}{5}{6}",
            virtualDirectory,
            originalFilename,
            widthString,
            heightString,
            centerString,
            grayscaleString,
            originalExtension
        );

        // An existing cached copy is returned without touching the original.
        if (File.Exists(resizedAbsolutePath))
        {
            return resizedVirtualPath;
        }

        if (!Directory.Exists(Path.Combine(inputDirectory, "resized")))
        {
            Directory.CreateDirectory(Path.Combine(inputDirectory, "resized"));
        }

        byte[] imageBytes = null;
        imageBytes = File.ReadAllBytes(inputAbsolutePath);
        MemoryStream inputStream = new MemoryStream(imageBytes);
        try
        {
            try
            {
                // CMYK frames, and files the WPF decoder cannot open at all, are rewritten as RGB
                // in place on disk before GDI+ reads them. The original file is changed by this
                // step.
                if (IsCmyk(inputStream))
                {
                    ConvertImageToRgb(inputAbsolutePath);
                    imageBytes = File.ReadAllBytes(inputAbsolutePath);
                }
            }
            catch
            {
                ConvertImageToRgb(inputAbsolutePath);
                imageBytes = File.ReadAllBytes(inputAbsolutePath);
            }
        }
        finally
        {
            if (inputStream != null)
            {
                inputStream.Dispose();
            }
        }
        // Reopened from the bytes read after any RGB conversion, so GDI+ decodes the converted
        // file.
        inputStream = new MemoryStream(imageBytes);

        try
        {
            Bitmap originalImage = new Bitmap(inputStream);

            // Originals larger than 1680x1260 are shrunk on disk, in place, by ImageResize.
            // The in-memory bitmap still holds the full-size pixels, so this request is resized
            // from them and the cached copy is still produced.
            if (originalImage.Size.Width > 1680 || originalImage.Size.Height > 1260)
            {
                ImageResize(inputAbsolutePath, 1680, 1260);
            }
            else
            {
                bool needsResize = grayscale;
                // An image that fits inside width by height is copied unchanged unless centering
                // or grayscale is asked. With a zero dimension, any positive size exceeds it, so
                // the size check then decides alone.
                if (!needsResize && (originalImage.Size.Width > width || originalImage.Size.Height > height || center))
                {
                    needsResize = originalImage.Size.Width != width || originalImage.Size.Height != height;
                }

                if (!needsResize)
                {
                    // File.Copy throws if the target already exists, such as when a concurrent
                    // request has just written it.
                    File.Copy(inputAbsolutePath, resizedAbsolutePath);
                    originalImage.Dispose();
                    imageBytes = null;
                    inputStream.Close();
                    GC.Collect();
                    return resizedVirtualPath;
                }
            }

            Size imageSize = ToAspect(originalImage.Size, width, height, center);
            // Very thin images can round a dimension down to zero, and a zero-sized Bitmap cannot
            // be created.
            if (imageSize.Width < 1)
            {
                imageSize.Width = 1;
            }
            if (imageSize.Height < 1)
            {
                imageSize.Height = 1;
            }

            if (center && width != 0 && height != 0)
            {
                if (width != imageSize.Width || height != imageSize.Height)
                {
                    double widthRatio = Convert.ToDouble(width) / Convert.ToDouble(imageSize.Width);
                    double heightRatio = Convert.ToDouble(height) / Convert.ToDouble(imageSize.Height);

                    // The crop keeps the part of the original that maps onto the target box.
                    // Example: original 800x600 scaled to 400x300 for a 300x300 target gives a
                    // width ratio of 0.75 and a crop of 600x600 at X=100.
                    Rectangle cropArea = new Rectangle(0, 0, Convert.ToInt32(originalImage.Size.Width * widthRatio), Convert.ToInt32(originalImage.Size.Height * heightRatio));
                    if (imageSize.Width > width)
                    {
                        cropArea.X = (originalImage.Size.Width - cropArea.Width) / 2;
                    }
                    if (imageSize.Height > height)
                    {
                        cropArea.Y = (originalImage.Size.Height - cropArea.Height) / 2;
                    }

                    // The cropped clone replaces the reference, so the size is recalculated from
                    // the cropped image below.
                    originalImage = originalImage.Clone(cropArea, originalImage.PixelFormat);
                }
            }
            else if (center && width == 0 && height == 0)
            {
                originalImage.Dispose();
                imageBytes = null;
                inputStream.Close();
                GC.Collect();
                throw new Exception("Width and height reached an impossible state in the code.");
            }

            // Resized against the cropped image, the centered result matches width by height.
            imageSize = ToAspect(originalImage.Size, width, height, center);

            Bitmap newImage = new Bitmap(imageSize.Width, imageSize.Height);
            using (Graphics canvas = Graphics.FromImage(newImage))
            {
                canvas.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                canvas.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                canvas.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                canvas.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                canvas.DrawImage(originalImage, 0, 0, imageSize.Width, imageSize.Height);
            }

            EncoderParameters encoderParams = new EncoderParameters();
            encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            // The encoder is chosen by the original extension, so the cached file keeps the
            // original format.
            ImageCodecInfo imageCodecInfo = GetCodecInfo(extension);

            if (grayscale)
            {
                // Grayscale is applied after resizing, so only the small image is converted.
                newImage = MakeGrayscale(newImage);
            }

            newImage.Save(resizedAbsolutePath, imageCodecInfo, encoderParams);
            newImage.Dispose();
            originalImage.Dispose();
        }
        finally
        {
            if (inputStream != null)
            {
                inputStream.Dispose();
            }
        }

        return resizedVirtualPath;
    }

    /// <summary>
    /// True when the first frame of the image is CMYK. It reads the image with WPF, so only this
    /// method needs WPF's assemblies: where they are missing (Mono), the call throws and the
    /// caller takes the image as one the decoder cannot open.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCmyk(Stream inputStream)
    {
        BitmapDecoder decoder = BitmapDecoder.Create(inputStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
        BitmapFrame firstFrame = decoder.Frames[0];
        return firstFrame.Format == PixelFormats.Cmyk32;
    }
}
