/*
 * Records which objects a hardware module's connected channels are wired to, keyed by channel
 * name, and later rewires a module's channels of the same names to those objects. Copy reads the
 * module's input and output channels into two dictionaries, and Restore walks the given module's
 * channels and reconnects every name found in them. Because matching is by name only, Restore can
 * target a module other than the one copied.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Utility
{
    internal class HWConnectionConfiguration
    {
        public string HWModuleName { get; set; }

        public IHardwareModule HWModule { get; set; }

        public Guid TypeId { get; set; }
        
        /// <summary>
        /// Per input channel name, every object that channel was connected to as a source.
        /// </summary>
        public IDictionary<string, IList<IConnectableObject>> SourceConnections { get; set; }
        
        /// <summary>
        /// Per output channel name, the single source object that fed that channel.
        /// </summary>
        public IDictionary<string, IConnectableObject> TargetConnections { get; set; }
        
        /// <summary>
        /// Backup runs at once, so the returned object holds the connections as they were at the
        /// time of the call.
        /// </summary>
        public static HWConnectionConfiguration Copy(IHardwareModule hwModule)
        {
            var c = new HWConnectionConfiguration
            {
                HWModuleName = hwModule.TigerHWModuleName(),
                HWModule = hwModule,
                TypeId = hwModule.GetTypeDescriptor().TypeObjectId,
                SourceConnections = new Dictionary<string, IList<IConnectableObject>>(),
                TargetConnections = new Dictionary<string, IConnectableObject>()
            };

            BackupChannelConnections(c);

            return c;
        }

        /// <summary>
        /// Inputs are restored before outputs; channels with no recorded name are left untouched.
        /// </summary>
        public void Restore(IHardwareModule hwModule)
        {
            RestoreSourceConnections(hwModule);
            RestoreTargetConnections(hwModule);
        }

        private static void BackupChannelConnections(HWConnectionConfiguration hwConnConf)
        {
            BackupSourceConnections(hwConnConf);
            BackupTargetConnections(hwConnConf);
        }

        private static void BackupSourceConnections(HWConnectionConfiguration hwConnConf)
        {
            foreach (var channel in hwConnConf.HWModule.GetChannels(Direction.Input))
            {
                var connObj = GetConnectableObject(channel);
                if (connObj == null) continue;
                
                // Dictionary.Add throws ArgumentException if two input channels share a name.
                hwConnConf.SourceConnections.Add(channel.TigerChannelName(), new List<IConnectableObject>());
                connObj.GetTargetObjects().ToList().ForEach(hwConnConf.SourceConnections[channel.TigerChannelName()].Add);
            }
        }

        private static void BackupTargetConnections(HWConnectionConfiguration hwConnConf)
        {
            foreach (var channel in hwConnConf.HWModule.GetChannels(Direction.Output))
            {
                var connObj = GetConnectableObject(channel); 
                if (connObj == null) continue;
                
                // Only the first source object is kept, so a channel fed by several sources
                // restores just one.
                hwConnConf.TargetConnections.Add(channel.TigerChannelName(), connObj.GetSourceObjects()[0]);
            }
        }

        private void RestoreSourceConnections(IHardwareModule hwModule)
        {
            foreach (var channel in hwModule.GetChannels(Direction.Input))
            {
                var connObj = channel as IConnectableObject;
                if (!SourceConnections.ContainsKey(channel.TigerChannelName())) continue;

                // The channel itself initiates each connection toward its recorded targets.
                foreach(var connObjToConnect in SourceConnections[channel.TigerChannelName()]) connObj.Connect(connObjToConnect);
            }
        }

        private void RestoreTargetConnections(IHardwareModule hwModule)
        {
            foreach (var channel in hwModule.GetChannels(Direction.Output))
            {
                var connObj = channel as IConnectableObject;
                if (!TargetConnections.ContainsKey(channel.TigerChannelName()))continue;

                // Here the direction is reversed: the recorded source connects to the channel.
                TargetConnections[channel.TigerChannelName()].Connect(connObj);
            }
        }

        private static IConnectableObject GetConnectableObject(IChannel channel)
        {
            // Channels without a type descriptor, not connectable, or not connected yield null and
            // are left out of the backup.
            if (channel.GetTypeDescriptor() == null) return null;

            var connObj = channel as IConnectableObject;
            return connObj == null || !connObj.IsConnected() 
                ? null 
                : connObj;
        }
    }
}
