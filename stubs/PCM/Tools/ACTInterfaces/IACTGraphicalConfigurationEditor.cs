// Stand-in for the ACT tool's graphical configuration editor (DRAVEVIO.PCM.Tools.ACTInterfaces).
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IACTGraphicalConfigurationEditor
    {
        void StoreGraphicalConfiguration();
        List<IACTGWorkSheet> GetWorksheets();
        void DeleteWorksheet(string name);
        void Createpage(string workSheetName);
        void CreateFunctionBlock(IFunctionBlock function, double x, double y, int pageNumber);
        void CreateGlueLogic(double x, double y, List<IFunctionBlock> functions, int pageNumber, string workSheetName);
        IACTGHardwareChannel CreateHardwareChannel(IChannel channel, double x, double y, int pageNumber, string workSheetName);
        void DeleteHardwareChannel(Guid symbolId);
        void CreateText(string text, double x, double y, int pageNumber, string workSheetName);
        void CreateConnection(IConnectableObject source, Guid sourceChannelId, IConnectableObject target, Guid targetChannelId, string variableName);
        List<IACTGPage> GetPages(IACTGWorkSheet workSheet);
        List<IACTGFunctionblock> GetFunctionBlocks(IACTGPage page);
        List<IACTGGluelogicblock> GetGluelogicBlocks(IACTGPage page);
        List<IACTGHardwareChannel> GetHardwareChannels(IACTGPage page);
        List<IACTGText> GetACTTexts(IACTGPage page);
        List<IACTGConnection> GetConnections(IACTGPage page);
    }
}
