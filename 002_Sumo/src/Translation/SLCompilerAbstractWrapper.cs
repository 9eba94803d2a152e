/*
 * Validates and stores compiler configuration for ISLCompiler implementations, which supply
 * SLCompile and Abort and read the protected fields. Setting a missing input file, an empty output
 * path, a negative line split or a missing build or source folder throws ArgumentException and
 * keeps the previous value.
 */
using System;
using System.IO;

using Sumo.Support.Logging;
using Sumo.Translation.Interfaces;

namespace Sumo.Translation
{
    /// <summary>
    /// Common settings and checks for SL compiler implementations
    /// </summary>
    abstract class SLCompilerAbstractWrapper : ISLCompiler
    {
        /// <summary>
        /// Filled only through the setters below; paths are checked when set, not again when
        /// SLCompile runs.
        /// </summary>
        protected string _inFile;
        protected string _outFile;
        protected int _linesSplit;
        protected string _buildPath;
        protected string _srcPath;

        public abstract CompilationResult SLCompile();

        public abstract void Abort();

        public string LastError { get; set; }

        public void SetInputFile(string path)
        {
            if (!SumoFileHandler.Exists(path))
            {
                throw new ArgumentException("SLCompiler input file does not exist: " + path);
            }
            _inFile = path;
        }

        public void SetOutputFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("SLCompiler empty output file setting");
            }
            _outFile = path;
        }

        /// <summary>
        /// Zero is accepted; only negative values are rejected.
        /// </summary>
        public void SetLinesSplit(int linesSplit)
        {
            if (linesSplit < 0)
            {
                throw new ArgumentException("SLCompiler line split is invalid: " + linesSplit);
            }
            _linesSplit = linesSplit;
        }

        public void SetBuildPath(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new ArgumentException("SLCompiler build path does not exist: " + path);
            }
            _buildPath = path;
        }

        public void SetSourcePath(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new ArgumentException("SLCompiler source path does not exist: " + path);
            }
            _srcPath = path;
        }

        /// <summary>
        /// Only subclasses can change this, so callers can observe but not set it.
        /// </summary>
        public bool Running { get; protected set; }
    }
}
