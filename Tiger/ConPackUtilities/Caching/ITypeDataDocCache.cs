using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching
{
    /// <summary>
    /// Hands out the IED's type data document (SCL) that the SCL type data dispatcher reads.
    /// </summary>
    public interface ITypeDataDocCache
    {
        XmlDocument Fetch();
    }
}
