using System;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// 
    /// </summary>
    public abstract class CDSObject : ICDSObject, IAspectContainer
    {
        /// <summary>
        /// Backing fields stay null until set, so Comment, CustomerName, Description and Name may
        /// all be read as null.
        /// </summary>
        string _comment;
        string _customerName;
        string _description;
        string _name;
        Guid _objectId;

        /// <summary>
        /// 
        /// </summary>
        protected CDSObject() /* PRQA S 2114 */
        /* PRQA S 2114 EOF *//* justified in 'Building large objects (constructors)' in pmd.tex */
        {
            // Every instance gets a fresh identity at construction, so two objects built with
            // equal fields still differ by ObjectId.
            ObjectId = Guid.NewGuid();
        }

        /// <summary>
        /// 
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public string CustomerName
        {
            get { return _customerName; }
            set { _customerName = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Guid ObjectId
        {
            get { return _objectId; }
            /* PRQA S 1504 2 */ /* eventual setter mandated by ICDSObject */
            /* PRQA S 2053 1 */ /* justified in 'Unused interface function parameters' in pmd.tex */
            internal set { _objectId = value; }
        }

        /// <summary>
        /// this is not implemented, because there is no corresponding Type in CDS and hence the objects,
        /// that are instantiated, do not for the relation ... we do not need it right now, 
        /// only the CDSTypeDescriptors  
        /// </summary>
        public void Remove()
        {
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="aspect"></param>
        public void AddAspect(IAspect aspect)
        {
            // The aspect members throw whenever they are called, so callers must not reach them
            // through IAspectContainer on these objects.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IAspect[] GetAllAspects()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="aspectInterfaceType"></param>
        /// <returns></returns>
        public IAspect[] GetAllAspectsOfType(Type aspectInterfaceType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="aspect"></param>
        public void RemoveAspect(IAspect aspect)
        {
            throw new NotImplementedException();
        }

    }
}
