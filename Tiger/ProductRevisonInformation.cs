namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// The versions of one product revision.
    /// </summary>
    internal abstract class ProductRevisonInformation<T>
    {
        private T _revision;
        private string _iedVersion;
        private string _connPackVersion;

        public abstract string OrderCodeVersion { get; }

        public ProductRevisonInformation(T revision, string iedVersion, string connPackVersion)
        {
            this._revision = revision;
            this._iedVersion = iedVersion;
            this._connPackVersion = connPackVersion;
        }

        public T Revision
        {
            get
            {
                return this._revision;
            }
        }

        public string IedVersion
        {
            get
            {
                return this._iedVersion;
            }
        }

        public string ConnPackVersion
        {
            get
            {
                return this._connPackVersion;
            }
        }
    }

    /// <summary>
    /// An ANSI product's order code version is the revision letter itself (revision E yields "E"), the form the
    /// ANSI version table of OrderCodeVersionInfo maps.
    /// </summary>
    internal class AnsiProductRevisonInformation<T> : ProductRevisonInformation<T>
    {
        public AnsiProductRevisonInformation(T revision, string iedVersion, string connPackVersion) : base(revision, iedVersion, connPackVersion)
        {
        }

        public override string OrderCodeVersion
        {
            get
            {
                return this.Revision.ToString();
            }
        }
    }
}
