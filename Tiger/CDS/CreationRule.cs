/*
 * Holds how a function block type may be instantiated: a cycle time in ms, whether it is time
 * driven and the maximum instance count. It also keeps a list of PID function instances that grows
 * through AddPidFNInstance.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public class CreationRule : IFBCreationRule
    {
        double _cyclTime = 1.0; // -- Default value
        bool _isTimeDriven = false; // -- Default value
        int _maxNumberOfInst = 1; // -- Default value
        List<PIDFnInstance> _pidInst = new List<PIDFnInstance>();

        public CreationRule(double cycleTime, bool isTimeDriven, int maxNumbOfInst)
        {
            // The constructor assigns all three values, so the initializer values are replaced on
            // every construction.
            _cyclTime = cycleTime;
            _isTimeDriven = isTimeDriven;
            _maxNumberOfInst = maxNumbOfInst;
        }
        #region IFBCreationRule Members

        public double CycleTimeMs
        {
            get { return _cyclTime; }
        }

        public PIDFnInstance[] GetPIDInstanceList()
        {
            // Returns a copy, so changing the array does not change the rule.
            return _pidInst.ToArray();
        }

        public bool IsTimeDriven
        {
            get { return _isTimeDriven; }
        }

        public int MaxNumberOfInstances
        {
            get { return _maxNumberOfInst; }
        }

        public void AddPidFNInstance(List<int> instNumbers, int execOrder, bool isFixedInstance)
        {
            // Adds one instance per number, all sharing execOrder and the fixed flag. [1, 2, 3]
            // with order 5 adds three instances of order 5. Repeated numbers are added again.
            foreach (int instNr in instNumbers)
            {
                _pidInst.Add(new PIDFnInstance(instNr, execOrder, isFixedInstance));
            }
        }

        #endregion
    }
}
