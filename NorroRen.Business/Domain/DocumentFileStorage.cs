using NorroRen.Business.DataAccess;
using Emma.Config;
using System;
using System.IO;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Specific implementation of Document File Storage in EMMA. This class handles all
    /// aspects of file handling for Document Files and its set of Supporting Document Files.
    /// </summary>
    public class DocumentFileStorage : DocumentFileStorageBase
    {
        /// <summary>
        /// Guards creation of the shared instance below.
        /// </summary>
        private static readonly Object syncObject = new Object();
        private static IDocumentFileStorage instance = null;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="rootPath">DFS root path which is the DFS data repository</param>
        /// <param name="rootLocalTempPath">Temporary local path to hold files - staging local path</param>
        public DocumentFileStorage(string rootPath, string rootLocalTempPath)
            : base(rootPath, rootLocalTempPath)
        {
        }

        /// <summary>
        /// Ctor for unit testing
        /// </summary>
        /// <param name="rootPath">DFS root path which is the DFS data repository</param>
        /// <param name="rootLocalTempPath">Temporary local path to hold files - staging local path</param>
        /// <param name="fileMover">Mover mechanism for performing DFS related file moves</param>
        /// <param name="featureSetSwitch">Config switch class for feature sets</param>
        public DocumentFileStorage(string rootPath, string rootLocalTempPath, Action<FileInfo, FileInfo> fileMover, IFeatureSetSwitch featureSetSwitch)
            : base(rootPath, rootLocalTempPath, fileMover, featureSetSwitch)
        {
        }

        public static IDocumentFileStorage Instance
        {
            get
            {
                // The lock is taken only while no instance exists, so reads after creation skip
                // locking.
                if (instance == null)
                {
                    lock (syncObject)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited, so only one storage object is built.
                        if (instance == null)
                        {
                            // Paths are read from configuration at the moment of first use, so
                            // later configuration changes do not affect an instance that already
                            // exists.
                            instance = new DocumentFileStorage(SubmissionFileRootPath,
                                TemporarySubmissionFileLocalPath);
                        }
                    }
                }

                return instance;
            }
            set
            {
                // Lets tests substitute their own storage. Assigning null makes the next read
                // build a fresh instance from configuration.
                instance = value;
            }
        }

        public static string SubmissionFileRootPath
        {
            // Reads the configured value each time the property is read; nothing is cached here.
            get { return Configuration.Instance.Properties["SubmissionFileRootPath"];}
        }

        public static string TemporarySubmissionFileLocalPath
        {
            get { return Configuration.Instance.Properties["TemporarySubmissionFileLocalPath"]; }
        }
    }
}
