/*
 * Stores uploaded and downloaded files in named subfolders under the web root's Media folder, and
 * deletes them again. UploadFile copies an upload as it is, UploadFileWithWaterMark redraws an
 * image with text on it, and DownloadFileFromUrl saves a remote file. All three write through
 * GetPath, which creates the subfolder on first use. Each returns only the file name, which
 * callers keep to build links or to delete the file later.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using SkiaSharp;

namespace RalroVan.Common.Services.SaveFile
{
    public class SaveFileServiceRequest
    {
        public IFormFile File { get; set; }
        public string FolderName { get; set; }
    }

    public class SaveFileServiceRequestWithWaterMark : SaveFileServiceRequest
    {
        public string WaterMark { get; set; }
    }

    public interface ISaveFileService
    {
        string UploadFile(SaveFileServiceRequest request);
        Task<string> UploadFileWithWaterMark(SaveFileServiceRequestWithWaterMark request);
        string DownloadFileFromUrl(string url, string fileName, string folderName);
        void DeleteFile(string fileName, string folderName);
        void DeleteFile(List<string> fileNames, string folderName);
    }

    /// <summary>
    /// Keeps files under wwwroot/Media/{FolderName}, served as /Media/{FolderName}/{name}.
    /// </summary>
    public class SaveFileService : ISaveFileService
    {
        /// <summary>
        /// Static, so every scoped instance shares one client and its connections instead of
        /// opening new ones per request.
        /// </summary>
        private static readonly HttpClient Http = new();
        private readonly string _root;

        public SaveFileService(IWebHostEnvironment env)
        {
            // Falls back to ContentRoot/wwwroot when the host reports no web root path.
            _root = Path.Combine(env.WebRootPath ?? Path.Combine(env.ContentRootPath, "wwwroot"), "Media");
        }

        public string UploadFile(SaveFileServiceRequest request)
        {
            // A new GUID name avoids collisions and keeps the upload's own extension as given, so
            // "car.PNG" is saved as "{guid}.PNG".
            var name = Guid.NewGuid() + Path.GetExtension(request.File.FileName);
            using var stream = File.Create(GetPath(request.FolderName, name));
            request.File.CopyTo(stream);
            return name;
        }

        /// <summary>
        /// Draws the text at the image's lower right corner and saves it as a compressed JPEG.
        /// </summary>
        public async Task<string> UploadFileWithWaterMark(SaveFileServiceRequestWithWaterMark request)
        {
            using var input = request.File.OpenReadStream();
            // The upload must decode as an image; the text is then drawn onto this bitmap in
            // place.
            using var bitmap = SKBitmap.Decode(input);
            using (var canvas = new SKCanvas(bitmap))
            {
                // Text size is a twentieth of the width, but at least 12. A 1000 px wide image
                // gets 50 px text and a 25 px margin, so the baseline's right end sits at (975,
                // height − 25). A 200 px image gets 12.
                using var font = new SKFont(SKTypeface.Default, Math.Max(12, bitmap.Width / 20f));
                using var paint = new SKPaint { Color = new SKColor(255, 255, 255, 160), IsAntialias = true };
                var margin = font.Size / 2;
                canvas.DrawText(request.WaterMark, bitmap.Width - margin, bitmap.Height - margin, SKTextAlign.Right, font, paint);
            }

            // Whatever the input format, the result is a JPEG at quality 70 with a .jpg name. It
            // is encoded after the canvas block has closed, so the text is already in the bitmap.
            var name = Guid.NewGuid() + ".jpg";
            using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 70);
            await File.WriteAllBytesAsync(GetPath(request.FolderName, name), data.ToArray());
            return name;
        }

        public string DownloadFileFromUrl(string url, string fileName, string folderName)
        {
            // Blocks the calling thread until the download ends. The caller chooses the file name,
            // and any existing file with that name is overwritten.
            var bytes = Http.GetByteArrayAsync(url).GetAwaiter().GetResult();
            File.WriteAllBytes(GetPath(folderName, fileName), bytes);
            return fileName;
        }

        public void DeleteFile(string fileName, string folderName)
        {
            // Builds the path directly rather than through GetPath, so deleting never creates
            // folders. A null name yields the folder path itself, which File.Exists reports as
            // false, so nothing is deleted.
            var path = Path.Combine(_root, folderName, fileName ?? "");
            if (File.Exists(path))
                File.Delete(path);
        }

        public void DeleteFile(List<string> fileNames, string folderName)
        {
            // Each name goes through the single-file delete, so names missing on disk are skipped.
            foreach (var fileName in fileNames)
                DeleteFile(fileName, folderName);
        }

        private string GetPath(string folderName, string fileName)
        {
            var folder = Path.Combine(_root, folderName);
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}
