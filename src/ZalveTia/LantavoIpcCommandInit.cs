/*
 * Describes how to start the graphics engine process: an id, the engine, data and debug paths, a
 * verbose flag, and a set of PostScript rendering options. The caller supplies the first five
 * values, and the rendering options are taken from the current PostScript settings.
 */
using System;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command to start graphics engine process 
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandInit : LantavoIpcCommandBase
    {
        public long Id { get; private set; }
        public string GraphicsEnginePath { get; private set; }
        public string GraphicsEngineDataPath { get; private set; }
        public string GraphicsEngineDebugPath { get; private set; }
        public bool VerboseMode { get; private set; }

        public LantavoPostscriptAntiAliasingMode TextAlphaBits { get; private set; }
        public LantavoPostscriptAntiAliasingMode GraphicsAlphaBits { get; private set; }
        public bool AlignToPixels { get; private set; }
        public bool SuppressDelayBind { get; private set; }
        public byte MinimumLineWidthMode { get; private set; }

        public LantavoIpcCommandInit(
            long id,
            string path,
            string dataPath,
            string debugPath,
            bool verbose,
            Guid info)
            : base(info)
        {
            Id = id;
            GraphicsEnginePath = path;
            GraphicsEngineDataPath = dataPath;
            GraphicsEngineDebugPath = debugPath;
            VerboseMode = verbose;

            // The five rendering options are read from the static LantavoPsSetting members when
            // the command is constructed. Later changes to those settings do not reach a command
            // that has already been built.
            TextAlphaBits = LantavoPsSetting.TextAlphaBits;
            GraphicsAlphaBits = LantavoPsSetting.GraphicsAlphaBits;
            AlignToPixels = LantavoPsSetting.AlignToPixels;
            MinimumLineWidthMode = LantavoPsSetting.MinimumLineWidthMode;
            SuppressDelayBind = LantavoPsSetting.SuppressDelayBind;
        }

        /// <summary>
        /// Only the id, the paths and the verbose flag are printed; the rendering options are not.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + LantavoNewToolsPortable.InvariantFormat(", Id={0}, GraphicsEnginePath={1}, GraphicsEngineDataPath={2}, GraphicsEngineDebugPath={3}, VerboseMode={4}",
                Id,
                GraphicsEnginePath,
                GraphicsEngineDataPath,
                GraphicsEngineDebugPath,
                VerboseMode);
        }
    }
}
