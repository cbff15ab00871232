namespace ModalCustomQuestion {
    using System.IO;
    using System.Reflection;

    internal class IconHelper {
        /// <summary>
        /// Returns the whole embedded resource. Names are namespace-qualified, e.g.
        /// "ModalCustomQuestion.Question16.png".
        /// </summary>
        public static byte[] GetResourceBytes(string resourceName)
        {
            byte[] bytes = null;

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // Create a byte array for resource data
                bytes = new byte[stream.Length];

                // Read block of bytes from stream into the byte array
                stream.Read(bytes, 0, (int)stream.Length);
            }

            return bytes;
        }
    }
}
