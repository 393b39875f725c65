using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Members the other pieces use but no piece declares: the calling dispatcher flags, the
    /// device's default FTP account, and the order code version cache.
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, System.IDisposable
    {
        /// <summary>
        /// Which dispatcher asks for a device connection. A flag set; EVT selects the stored EVT
        /// credentials (table PD_IEDValue). Any names no particular dispatcher.
        /// </summary>
        [System.Flags]
        public enum ConnPackDispatcher
        {
            Any = 0,
            CDSDispatcher = 1,
            CONNPACK = 2,
            CONPACK = CONNPACK,
            ConnectivityServer = 4,
            EVT = 8,
            FunctionLogicEngineering = 16,
            GDE = 32,
            HMIDispatcher = 64,
            Import = 128,
            OCG = 256,
            Software = 512,
            CONPACK_IEC61850_Confguration = 1024,
            OCG_AFTER_DOWNLOADING_SCL_CONFIG_FILE = 2048
        }

        /// <summary>Default FTP account of the device, used until the user gives other credentials.</summary>
        public const string FTP_USER_NAME = "ftpuser";
        public const string FTP_PASSWORD = "ftpuser";

        /// <summary>
        /// Set when a step of a common read/write run fails (e.g. the parameter file could not be made), so the
        /// transaction dispatcher skips its write; the transaction dispatcher clears it.
        /// </summary>
        public static bool EndCRWProcess;

        /// <summary>Set while a configuration migration (ICM) removes the GOOSE connections of an IED.</summary>
        public static bool RemoveGooseDuringICM;

        /// <summary>Set while a configuration migration (ICM) of an IED runs.</summary>
        public static bool ICMInProgress;

        /// <summary>Order code version letter last read from an order code (see GetOrderCodeVersion).</summary>
        public static string OrderCodeVersion = "";

        /// <summary>Rows of the IED type's revision table (see GetOrderCodeVersionsInfoTable); null until built.</summary>
        public static List<OrderCodeVersionInfo> OrderCodeVersions;

        /// <summary>Direction of a truck position adjustment (display model to SCL file or back).</summary>
        private enum TruckPositionAdjustment
        {
            writeToIed,
            readFromIed
        }

        /// <summary>
        /// The transfer progress of the communication helper goes on as this dispatcher's progress,
        /// in percent.
        /// </summary>
        private void commHelper_OnUpdateEvent(UpdateEventEventArgs e)
        {
            if (e.Percentage > 0 && e.Percentage <= 100)
                OnReportProgressEvent(e.Percentage, 100);
        }

        /// <summary>
        /// Puts the device's SLD data back after a failed display write: the device file is read
        /// again from the IED into targetFilePath, replacing what the failed write left there.
        /// </summary>
        public void Xml_RestoreSldData(IPCMNavigatorStructureObject nso, CommunicationHelper commHelper, string username, string password, string targetFilePath)
        {
            if (!commHelper.ReadFileFromIED(nso, targetFilePath, username, password, false))
                new PCMToolMessage(localizationResourceManager.GetString("couldntReadDeviceFile"), Category.Warning);
        }

        /// <summary>
        /// A symbol is a display node that stands for equipment, not a junction or busbar point of
        /// the line drawing.
        /// </summary>
        private bool IsSymbol(LHMINodeType nodeType)
        {
            switch (nodeType)
            {
                case LHMINodeType.GenericJunction:
                case LHMINodeType.Busbar:
                case LHMINodeType.BusNode:
                case LHMINodeType.BusbarNode:
                case LHMINodeType.BusbarEnd:
                case LHMINodeType.BusbarConnectionPoint:
                case LHMINodeType.Transparent:
                case LHMINodeType.GroundedNode:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Junction points are the connectivity nodes of the SCL line drawing: the nodes that are no
        /// symbol (junctions, busbar points, via points, connectivity nodes read from a file) sorted
        /// among the equipment are moved to the status displays, the list the terminals are linked
        /// to and WriteConnectivityNodes writes.
        /// </summary>
        private void JunctionPointsComplementation(IPCMNavigatorStructureObject nso, ref XmlDocument xdoc_scl, ref List<IDisplayNode> ConductingEquipments,
            ref List<IDisplayNode> ConnectivityNodes, ref List<IDisplayNode> StatusDisplays, ref IDisplayContainer container)
        {
            foreach (IDisplayNode node in ConnectivityNodes.Where(n => !IsSymbol(n.GetTypeDescriptor().Type)).ToList())
            {
                ConnectivityNodes.Remove(node);
                if (!StatusDisplays.Contains(node))
                    StatusDisplays.Add(node);
            }
        }

        /// <summary>
        /// Nodes without a name get one from their type and their place in the lists, e.g.
        /// "GenericJunction_3"; named nodes keep their names.
        /// </summary>
        private void RenameDisplayNodes(ref XmlDocument xdoc_scl, ref List<IDisplayNode> ConnectivityNodes, ref List<IDisplayNode> StatusDisplays)
        {
            int index = 1;
            foreach (IDisplayNode node in ConnectivityNodes.Concat(StatusDisplays))
            {
                if (string.IsNullOrEmpty(node.Name))
                    node.Name = Enum.GetName(typeof(LHMINodeType), node.GetTypeDescriptor().Type) + "_" + index;
                index++;
            }
        }

        /// <summary>
        /// A truck (bay symbol) is written at the middle of the two connectivity nodes it links;
        /// with fewer links it keeps its own position.
        /// </summary>
        private void AdjustSclTruckPosition(IDisplayNode truck, List<IDisplayNode> ConnectivityNodes, out int x, out int y, TruckPositionAdjustment adjustment)
        {
            x = truck.XPos;
            y = truck.YPos;
            List<IDisplayNode> linked = truck.Links.Select(l => l.Destination).Where(d => ConnectivityNodes.Contains(d)).ToList();
            if (adjustment == TruckPositionAdjustment.writeToIed && linked.Count >= 2)
            {
                x = (linked[0].XPos + linked[1].XPos) / 2;
                y = (linked[0].YPos + linked[1].YPos) / 2;
            }
        }

        /// <summary>
        /// The display file takes no negative positions: all nodes of the container are moved
        /// right and down until the smallest x and y are 0.
        /// </summary>
        private void AdjustDisplayNodePositions(ref IDisplayContainer container)
        {
            IDisplayNode[] nodes = container.Nodes;
            if (nodes == null || nodes.Length == 0)
                return;
            int dx = Math.Max(0, -nodes.Min(n => Math.Min(n.XPos, n.Caption.XPos)));
            int dy = Math.Max(0, -nodes.Min(n => Math.Min(n.YPos, n.Caption.YPos)));
            if (dx == 0 && dy == 0)
                return;
            foreach (IDisplayNode node in nodes)
            {
                node.XPos += dx;
                node.YPos += dy;
                foreach (IDisplayCaption caption in new[] { node.Caption, node.FormatCaption, node.UnitCaption }.Distinct())
                {
                    caption.XPos += dx;
                    caption.YPos += dy;
                }
            }
        }

        /// <summary>
        /// Position of a symbol's caption: above (North), below (South), right (East/Right) or left
        /// (West/Left) of the symbol, centred on the other axis, for a text of the given characters.
        /// </summary>
        private void GetLabelPositionXY(LHMILabelPosition labelPosition, Point symbolPosition, Size characterSize, int symbolSize, string text, out int x, out int y)
        {
            int textWidth = (text ?? "").Length * characterSize.Width;
            x = symbolPosition.X + (symbolSize - textWidth) / 2;
            y = symbolPosition.Y + (symbolSize - characterSize.Height) / 2;
            switch (labelPosition)
            {
                case LHMILabelPosition.North:
                    y = symbolPosition.Y - characterSize.Height;
                    break;
                case LHMILabelPosition.South:
                    y = symbolPosition.Y + symbolSize;
                    break;
                case LHMILabelPosition.East:
                case LHMILabelPosition.Right:
                    x = symbolPosition.X + symbolSize;
                    break;
                case LHMILabelPosition.West:
                case LHMILabelPosition.Left:
                    x = symbolPosition.X - textWidth;
                    break;
            }
        }
    }
}
