// Stand-in for the media library: it reads a media file's type, size and aspect with TagLibSharp.
// Files are added at once, so no adding ever runs to be cancelled.
using System;
using System.IO;
using SelleVan.Assets.Interface;

namespace SelleVan.Assets.Interface
{
    [Flags]
    public enum AssetType
    {
        UnKnown = 0,
        Video = 1,
        Music = 2,
        Photo = 4
    }

    public class AssetId
    {
        public AssetType Type { get; set; }
        public MediaAsset MediaAsset { get; set; }
    }

    public class MediaAsset
    {
        public VMDResolution Resolution { get; set; }
        public VMDAspectRatio AspectRatio { get; set; }
        /// <summary>
        /// 0 where the file does not tell it.
        /// </summary>
        public VMDFrameRate FrameRate { get; set; }
    }

    public class VMDResolution
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public static VMDResolution FromInt(int width, int height)
        {
            return new VMDResolution { Width = width, Height = height };
        }

        /// <summary>
        /// The larger resolution has more pixels.
        /// </summary>
        public static bool operator >(VMDResolution left, VMDResolution right)
        {
            return (long)left.Width * left.Height > (long)right.Width * right.Height;
        }

        public static bool operator <(VMDResolution left, VMDResolution right)
        {
            return right > left;
        }
    }

    public class VMDAspectRatio
    {
        /// <summary>
        /// Width divided by height.
        /// </summary>
        public double Value { get; private set; }

        public static VMDAspectRatio From16x9() => new VMDAspectRatio { Value = 16.0 / 9 };
        public static VMDAspectRatio From4x3() => new VMDAspectRatio { Value = 4.0 / 3 };
        public static VMDAspectRatio FromSize(int width, int height) => new VMDAspectRatio { Value = height == 0 ? 0 : (double)width / height };
    }

    public class VMDFrameRate
    {
        public double DoubleValue { get; private set; }

        public static VMDFrameRate FromDouble(double value)
        {
            return new VMDFrameRate { DoubleValue = value };
        }
    }
}

namespace SelleVan.AssetsManager
{
    /// <summary>
    /// The file's format has no reader.
    /// </summary>
    public class LackDecoderException : Exception
    {
        public LackDecoderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public static class LibraryHelper
    {
        /// <summary>
        /// Reads the file's header; an unreadable file gives null.
        /// </summary>
        public static AssetId GetMediaAssetRapidly(string fileName)
        {
            TagLib.File file;
            try
            {
                file = TagLib.File.Create(fileName);
            }
            catch (TagLib.UnsupportedFormatException ex)
            {
                throw new LackDecoderException(fileName, ex);
            }
            catch (Exception ex) when (ex is TagLib.CorruptFileException || ex is IOException || ex is UnauthorizedAccessException)
            {
                return null;
            }
            using (file)
            {
                TagLib.Properties properties = file.Properties;
                if (properties == null)
                {
                    return null;
                }
                AssetType type = (properties.MediaTypes & TagLib.MediaTypes.Video) != 0 ? AssetType.Video
                    : (properties.MediaTypes & TagLib.MediaTypes.Photo) != 0 ? AssetType.Photo
                    : (properties.MediaTypes & TagLib.MediaTypes.Audio) != 0 ? AssetType.Music
                    : AssetType.UnKnown;
                int width = type == AssetType.Photo ? properties.PhotoWidth : properties.VideoWidth;
                int height = type == AssetType.Photo ? properties.PhotoHeight : properties.VideoHeight;
                return new AssetId
                {
                    Type = type,
                    MediaAsset = new MediaAsset
                    {
                        Resolution = VMDResolution.FromInt(width, height),
                        AspectRatio = VMDAspectRatio.FromSize(width, height),
                        FrameRate = VMDFrameRate.FromDouble(0)
                    }
                };
            }
        }
    }

    public class MediaAssetManager
    {
        public static MediaAssetManager Instant { get; } = new MediaAssetManager();

        public bool IsAddingFiles()
        {
            return false;
        }

        public void CancelAsync()
        {
        }
    }

    public class CategoryManager
    {
        public static CategoryManager Instance { get; } = new CategoryManager();

        /// <summary>
        /// The library has no categories to set up.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
