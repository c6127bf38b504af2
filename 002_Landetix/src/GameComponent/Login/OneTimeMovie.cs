using System.IO;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// The movies played only once (the title and opening movies), as the movie bundle saved them
    /// (MovieFileProvider); once they are not needed any more they are deleted to free the space.
    /// </summary>
    public static class OneTimeMovie
    {
        public static void DeleteTitleMovie()
        {
            Delete("TitleMovie.mp4.bytes");
        }

        public static void DeleteOpeningMovie()
        {
            Delete("OpeningMovie.mp4.bytes");
        }

        private static void Delete(string fileName)
        {
            string path = Path.Combine(MovieFileProvider.Folder, fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
