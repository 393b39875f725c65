using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM
{
    /// <summary>
    /// A protocol mapping signal of the CDS type data: its type object id (as text) and its
    /// internal name, as CMTHandler caches them.
    /// </summary>
    [Serializable]
    internal class GuidAndName
    {
        public GuidAndName(string guid, string name)
        {
            Guid = guid;
            Name = name;
        }

        public string Guid { get; set; }

        public string Name { get; set; }
    }
}
