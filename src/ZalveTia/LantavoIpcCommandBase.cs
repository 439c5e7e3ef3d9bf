/*
 * Root type of every message sent or received over the IPC channel. Commands and replies both
 * derive from it, and each message carries a Guid that ToString prints first. The KnownType list
 * names the derived command and reply types that the data contract may meet where this base type
 * is declared.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// IPC command class - base type
    /// </summary>
    [DataContract]
    [KnownType(typeof(LantavoIpcCommandSizeDetect))]
    [KnownType(typeof(LantavoIpcCommandArea))]
    [KnownType(typeof(LantavoIpcCommandInterruptGff))]
    [KnownType(typeof(LantavoIpcCommandGffCall))]
    [KnownType(typeof(LantavoIpcCommandGffCallMultipagePs))]
    [KnownType(typeof(LantavoIpcCommandScan))]
    [KnownType(typeof(LantavoIpcCommandScanner))]
    [KnownType(typeof(LantavoIpcCommandGffCallPrint))]
    [KnownType(typeof(LantavoIpcCommandInit))]
    [KnownType(typeof(LantavoIpcCommandHistogram))]
    [KnownType(typeof(LantavoIpcCommandPreview))]
    [KnownType(typeof(LantavoIpcCommandPreviewTile))]
    [KnownType(typeof(LantavoIpcReplyCommandFinished))]
    [KnownType(typeof(LantavoIpcReplySizeDetect))]
    [KnownType(typeof(LantavoIpcReplyPageDetail))]
    [KnownType(typeof(LantavoIpcReplyError))]
    [KnownType(typeof(LantavoIpcReplyProgress))]
    [KnownType(typeof(LantavoIpcReplyMultipagePs))]
    [KnownType(typeof(LantavoIpcReplyGraphicsData))]
    [KnownType(typeof(LantavoIpcReplyGraphicsDataInit))]
    [KnownType(typeof(LantavoIpcReplyCostTrackingData))]
    [KnownType(typeof(LantavoIpcReplyHistogramFinished))]
    [KnownType(typeof(LantavoIpcReplyScannerStatus))]
    public abstract class LantavoIpcCommandBase
    {
        /// <summary>
        /// Set only by the constructor. It is marked as a data member, so it is serialized with
        /// every message.
        /// </summary>
        [DataMember]
        public Guid Info { get; private set; }

        protected LantavoIpcCommandBase(Guid info)
        {
            Info = info;
        }

        /// <summary>
        /// Derived classes call this first and append ", Name=value" pairs, so every message prints
        /// as "Info=&lt;guid&gt;" followed by its own fields.
        /// </summary>
        public override string ToString()
        {
            return LantavoNewToolsPortable.InvariantFormat("Info={0}", Info);
        }
    }
}
