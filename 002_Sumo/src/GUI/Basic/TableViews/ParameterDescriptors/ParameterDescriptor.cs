/*
 * Singleton that resets table parameters to their defaults and supplies their number formatter.
 */
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.TableViews.ParameterDescriptors
{
    class ParameterDescriptor : IParameterDescriptor<ITableViewParameter>
    {
        public static readonly ParameterDescriptor Instance = new ParameterDescriptor();

        private ParameterDescriptor()
        {
        }

        public void Reset(ITableViewParameter param)
        {
            param.Value = param.Default;
            if (param.IsArray)
            {
                // For arrays Tag must hold the source Parameter; its array values are rebuilt and
                // copied back into the view through View.UpdateArrayValues.
                var ovsrc = param.Tag as Support.DataManipulation.Parameter;
                ovsrc.ArrayValues.Clear();
                ovsrc.CreateArrayValues(false);
                ovsrc.Errorous = false;
                ovsrc.View.UpdateArrayValues(ovsrc);
            }
        }

        public IFormatter Format(ITableViewParameter param)
        {
            // A negative Decimals means no formatter, signalled by null.
            if (param.Decimals < 0) return null;
            return new DecimalFormatter(){Decimals = param.Decimals};
        }
    }
}
