/*
 * Holds the name and function id of a controlling parameter as two settable properties, with no
 * checks or other logic.
 */
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    internal class ControllingParameter : IControllingParameter
    {
        public string Name
        {
            get;
            set;
        }

        public string FunctionId
        {
            get;
            set;
        }
    }
}
