/*
 * Carries an error message, an optional inner exception and a category for catalog number
 * failures. Callers that pass no category get the general Exception category. The category cannot
 * change after construction, because the Category property has only a getter.
 */
using System;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    public class ANSICatalogNumberException : System.ApplicationException
    {
        /// <summary>
        /// Keeps the Exception value for the two constructors that take no category argument.
        /// </summary>
        private ANSICatalogNumberExceptionCategory m_eCategory = ANSICatalogNumberExceptionCategory.Exception;

        public ANSICatalogNumberException(string p_sMessage)
            : base(p_sMessage)
        {
        }

        public ANSICatalogNumberException(string p_sMessage, Exception p_innerException)
            : base(p_sMessage, p_innerException)
        {
        }

        public ANSICatalogNumberException(string p_sMessage, ANSICatalogNumberExceptionCategory p_eCategory)
            : base(p_sMessage)
        {
            this.m_eCategory = p_eCategory;
        }

        public ANSICatalogNumberException(string p_sMessage, Exception p_innerException, ANSICatalogNumberExceptionCategory p_eCategory)
            : base(p_sMessage, p_innerException)
        {
            this.m_eCategory = p_eCategory;
        }

        public ANSICatalogNumberExceptionCategory Category
        {
            get
            {
                return this.m_eCategory;
            }
        }
    }
}
