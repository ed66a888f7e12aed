/*
 * Resolves a path key under the configured root directory, optionally inside a prefix folder: key
 * "a.bin" with prefix "logs" becomes Root/logs/a.bin, and a blank key throws
 * ArgumentNullException.
 */
using System;
using System.IO;

namespace SyveVik.Devices.Utility.Pipelines.Files
{
    public class DefaultFileService: FileService
    {
        public DefaultFileService(FileServiceOptions options) : base(options)
        {
        }
        
        protected override string CreatePath(string pathKey, string prefix = null)
        {
            if (string.IsNullOrWhiteSpace(pathKey))
                throw new ArgumentNullException(nameof(pathKey));

            var path = string.IsNullOrWhiteSpace(prefix) ? pathKey : Path.Combine(prefix, pathKey);
            var r =  Path.Combine(_options.RootDirectory, path);
            return r;
        }
    }
}
