namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT
{
     /// <summary>
     /// An Runtime instance representation of an Tiger IO.
     /// </summary>
     internal interface IProtocolInstance
     {
          /// <summary>
          /// Unique identifier of this runtime instance, used by the tool to address it.
          /// </summary>
          string InstanceId { get; }

          string ShortAddressId { get; }

          string InstanceName { get; }

          /// <summary>
          /// Communication protocol this instance uses.
          /// </summary>
          DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.CMTProtocolEnum Protocol { get; }
     }

}
