/*
 * Pairs a function id and description with an optional list of strings. The two-argument
 * constructor leaves LNTypes null, so readers of LNTypes must expect null as well as an empty
 * list.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class Function
    {
        private string _Id;
        private string _Description;
        private List<string> _LNTypes;

        public Function(string t_Id, string t_Description)
        {
            _Id = t_Id;
            _Description = t_Description;
            // Set to null, never to an empty list, when this constructor is used.
            _LNTypes = null;
        }

        public Function(string t_Id, string t_Description, List<string> l_LNTypes)
        {
            _Id = t_Id;
            _Description = t_Description;
            // The list is stored by reference, not copied.
            _LNTypes = l_LNTypes;
        }

        #region Properties
        public string Id
        {
            set { _Id = value; }
            get { return _Id; }
        }

        public string Description
        {
            set { _Description = value; }
            get { return _Description; }
        }

        public List<string> LNTypes
        {
            set { _LNTypes = value; }
            get { return _LNTypes; }
        }
        #endregion
    }
}
