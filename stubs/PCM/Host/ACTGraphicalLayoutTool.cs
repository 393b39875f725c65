// Stand-in for the host's ACT graphical layout tool ("ACTGraphicalLayoutReadWrite") and its graphical configuration
// editor: per IED, the worksheets with their pages and what lies on each page (function blocks, glue logic, hardware
// channels, texts, composite blocks) and the connections drawn, kept in memory as the package creates them.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Tools.ACTInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class ACTGraphicalLayoutTool : IPCMTool, IACTGConfigurationEditorBrocker
    {
        readonly Dictionary<Guid, ACTGraphicalEditor> editors = new Dictionary<Guid, ACTGraphicalEditor>();
        public string Caption { get { return Name; } }
        public string Name { get { return "ACTGraphicalLayoutReadWrite"; } }
        public PCMToolType Type { get { return PCMToolType.BaseEngineering; } }
        public IACTGraphicalConfigurationEditor GetGraphicalConfigurationEditor(IPCMNavigatorStructureObject nso) { return Editor(nso); }
        public ACTGraphicalEditor Editor(IPCMNavigatorStructureObject nso)
        {
            ACTGraphicalEditor editor;
            if (!editors.TryGetValue(nso.GuidValue, out editor)) editors[nso.GuidValue] = editor = new ACTGraphicalEditor();
            return editor;
        }
    }

    public class ACTGraphicalEditor : IACTGraphicalConfigurationEditor_v4
    {
        public class WorkSheet : IACTGWorkSheet { public string Name { get; set; } public bool Isdefault { get; set; } public List<Page> Pages { get; } = new List<Page>(); }
        public class Page : IACTGPage
        {
            public int PageNumber { get; set; }
            public IACTGWorkSheet WorkSheet { get; set; }
            public List<IACTGFunctionblock> Blocks { get; } = new List<IACTGFunctionblock>();
            public List<IACTGGluelogicblock> GlueLogics { get; } = new List<IACTGGluelogicblock>();
            public List<IACTGHardwareChannel> Channels { get; } = new List<IACTGHardwareChannel>();
            public List<IACTGText> Texts { get; } = new List<IACTGText>();
            public List<IACTGCompositeFunctionBlock> Composites { get; } = new List<IACTGCompositeFunctionBlock>();
        }
        class Item : IACTGFunctionblock, IACTGGluelogicblock, IACTGHardwareChannel, IACTGText_v2, IACTGCompositeFunctionBlock
        {
            public double X { get; set; }
            public double Y { get; set; }
            public IFunctionBlock CdsFunctionBlock { get; set; }
            public List<IFunctionBlock> GluelogicFb { get; set; }
            public Guid SymbolId { get; set; }
            public IChannel CdsChannel { get; set; }
            public string Text { get; set; }
            public string Font { get; set; }
            public string Alignment { get; set; }
            public string FontColor { get; set; }
            public string StandardFontName { get; set; }
            public IFunctionBlock CdsCompositeFunctionBlock { get; set; }
            public Guid TypeId { get; set; }
            public Guid UniqueId { get; set; }
        }
        class Connection : IACTGConnection
        {
            public IConnectableObject SourceObject { get; set; }
            public IConnectableObject TargetObject { get; set; }
            public Guid SourceChannelSymbolId { get; set; }
            public Guid TargetChannelSymbolId { get; set; }
            public IFunctionBlock InputVariable { get; set; }
            public IFunctionBlock OutputVariable { get; set; }
            public Page Page { get; set; }
        }

        public List<WorkSheet> WorkSheets { get; } = new List<WorkSheet>();
        readonly List<Connection> connections = new List<Connection>();
        Dictionary<string, string> compositeTypes = new Dictionary<string, string>();
        WorkSheet current;
        /// <summary>How often the layout was stored.</summary>
        public int Stored { get; private set; }

        Page PageOf(int pageNumber, string workSheetName = null)
        {
            WorkSheet ws = workSheetName == null ? current : WorkSheets.First(w => w.Name == workSheetName);
            return ws.Pages.First(p => p.PageNumber == pageNumber);
        }

        public void StoreGraphicalConfiguration() { Stored++; }
        public List<IACTGWorkSheet> GetWorksheets() { return WorkSheets.Cast<IACTGWorkSheet>().ToList(); }
        public void DeleteWorksheet(string name)
        {
            WorkSheets.RemoveAll(w => w.Name == name);
            connections.RemoveAll(c => c.Page.WorkSheet.Name == name);
        }
        public void Createpage(string workSheetName)
        {
            current = WorkSheets.FirstOrDefault(w => w.Name == workSheetName);
            if (current == null) WorkSheets.Add(current = new WorkSheet { Name = workSheetName, Isdefault = WorkSheets.Count == 0 });
            current.Pages.Add(new Page { PageNumber = current.Pages.Count + 1, WorkSheet = current });
        }
        public void CreateFunctionBlock(IFunctionBlock function, double x, double y, int pageNumber) { PageOf(pageNumber).Blocks.Add(new Item { CdsFunctionBlock = function, X = x, Y = y }); }
        public void CreateGlueLogic(double x, double y, List<IFunctionBlock> functions, int pageNumber, string workSheetName) { PageOf(pageNumber, workSheetName).GlueLogics.Add(new Item { GluelogicFb = functions, X = x, Y = y }); }
        public IACTGHardwareChannel CreateHardwareChannel(IChannel channel, double x, double y, int pageNumber, string workSheetName)
        {
            var item = new Item { CdsChannel = channel, SymbolId = Guid.NewGuid(), X = x, Y = y };
            PageOf(pageNumber, workSheetName).Channels.Add(item);
            return item;
        }
        public void DeleteHardwareChannel(Guid symbolId) { foreach (var p in WorkSheets.SelectMany(w => w.Pages)) p.Channels.RemoveAll(c => c.SymbolId == symbolId); }
        public void CreateText(string text, double x, double y, int pageNumber, string workSheetName) { PageOf(pageNumber, workSheetName).Texts.Add(new Item { Text = text, X = x, Y = y }); }
        public void CreateText(string text, double x, double y, int pageNumber, string workSheetName, string font, string alignment, string fontColor, string standardFontName)
        {
            PageOf(pageNumber, workSheetName).Texts.Add(new Item { Text = text, X = x, Y = y, Font = font, Alignment = alignment, FontColor = fontColor, StandardFontName = standardFontName });
        }
        public void CreateConnection(IConnectableObject source, Guid sourceChannelId, IConnectableObject target, Guid targetChannelId, string variableName)
        {
            // Drawn on the page that holds the source's block or channel (else the current worksheet's last page).
            var block = (source as ISignal)?.FBlock;
            Page page = WorkSheets.SelectMany(w => w.Pages).FirstOrDefault(p => p.Blocks.Any(b => b.CdsFunctionBlock == block) || p.Channels.Any(c => c.SymbolId == sourceChannelId)) ?? current.Pages.Last();
            connections.Add(new Connection { SourceObject = source, SourceChannelSymbolId = sourceChannelId, TargetObject = target, TargetChannelSymbolId = targetChannelId, Page = page });
        }
        public List<IACTGPage> GetPages(IACTGWorkSheet workSheet) { return ((WorkSheet)workSheet).Pages.Cast<IACTGPage>().ToList(); }
        public List<IACTGFunctionblock> GetFunctionBlocks(IACTGPage page) { return ((Page)page).Blocks.ToList(); }
        public List<IACTGGluelogicblock> GetGluelogicBlocks(IACTGPage page) { return ((Page)page).GlueLogics.ToList(); }
        public List<IACTGHardwareChannel> GetHardwareChannels(IACTGPage page) { return ((Page)page).Channels.ToList(); }
        public List<IACTGText> GetACTTexts(IACTGPage page) { return ((Page)page).Texts.ToList(); }
        public List<IACTGConnection> GetConnections(IACTGPage page) { return connections.Where(c => c.Page == page).Cast<IACTGConnection>().ToList(); }
        public void CreateCompositeFunctionBlocks(double x, double y, Guid typeId, Guid uniqueId, List<IFunctionBlock> functions, int pageNumber, string workSheetName)
        {
            PageOf(pageNumber, workSheetName).Composites.Add(new Item { X = x, Y = y, TypeId = typeId, UniqueId = uniqueId, CdsCompositeFunctionBlock = functions.FirstOrDefault() });
        }
        public void SetAllCompositeFunctionBlockTypes(Dictionary<string, string> types) { compositeTypes = types; }
        public Dictionary<string, string> GetAllCompositFunctionBlockTypes() { return compositeTypes; }
        public List<IACTGCompositeFunctionBlock> GetCompositeFunctionBlocks(IACTGPage page) { return ((Page)page).Composites.ToList(); }
        public void ReAllocateChannel(string symbolId, Guid hardwareObject, Guid oldChannel, IChannel newChannel)
        {
            foreach (Item c in WorkSheets.SelectMany(w => w.Pages).SelectMany(p => p.Channels).Cast<Item>().Where(c => c.CdsChannel != null && c.CdsChannel.ObjectId == oldChannel)) c.CdsChannel = newChannel;
        }
    }
}
