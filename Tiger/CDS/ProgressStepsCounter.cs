/*
 * Counts the progress steps for an SCL document: the total is the number of tACT:FB elements under
 * the IED's tACT private sections plus a fixed enum-type count, and both values are computed on
 * first read and then cached.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    internal class ProgressStepsCounter
    {
        private readonly SclDocument doc;
        private readonly int numberOfEnumTypes;
        private int numberOfTotalSteps;
        private int numberOfFunctionBlocks;

        public ProgressStepsCounter(SclDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }
            this.doc = doc;
            numberOfEnumTypes = 28;
            numberOfTotalSteps = 0;
            numberOfFunctionBlocks = 0;
        }

        public int TotalStepCount
        {
            get
            {
                // Zero means "not yet computed"; the total is at least 28, so it is computed only
                // once.
                if (numberOfTotalSteps == 0)
                {
                    numberOfTotalSteps = FunctionBlockCount + numberOfEnumTypes;
                }
                return numberOfTotalSteps;
            }
        }

        public int FunctionBlockCount
        {
            get
            {
                // A document with no function blocks leaves this at zero, so the query reruns on
                // every read.
                if (numberOfFunctionBlocks == 0)
                {
                    GetNumberOfFunctionBlocs();
                }
                return numberOfFunctionBlocks;
            }
        }

        private void GetNumberOfFunctionBlocs()
        {
            numberOfFunctionBlocks = doc.SelectNodes("/ns:SCL/ns:IED/ns:Private[@type = 'tACT']/tACT:FB").Count;
        }
    }
}
