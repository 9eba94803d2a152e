/*
 * Turns a symbol written in process code into a "Sumo__"-prefixed identifier and reports the
 * namespace part and, for ports, a pipe name through out parameters. Decorate splits a leading
 * namespace prefix off the source with a regex and works out an optional model-name suffix. The
 * namespace then comes from the unit's parent namespace, from the root unit's name, or from a
 * port. A port prefix is resolved by following its connections up the parent chain to a pipe, and
 * a path-based lookup is the fallback when that finds nothing.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ProcessCodeLexer;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeTranslator
{
    public static class ProcessUnitExtension
    {
        /// <summary>
        /// 1. It adds prefix to source code.
        /// 2. It adds post-fix if it needs model instance number.
        /// </summary>
        /// <param name="source"> Code</param>
        /// <param name="modelName"> model name will be the following sequence.
        ///              {ModelName}__{ModelNumber}```.
        ///              By default <see cref="ProcessUnit.DefaultModelName"/> will be used.
        ///              In case that the model needs to specify speciic model instance, the default model name will be
        ///              replaced by a new name.</param>
        public static string Decorate(this ProcessUnit pu, string source, string modelName, out string nameSpace, out string pipeName)
        {
            // Only the port branches assign a pipe name, so unprefixed, "Parent.." and "Root.."
            // symbols return null here.
            pipeName = null;
            Match m = ProcessCodeLexer.Constants.Expansion.RegexNamespace.Match(source.ToString());
            // Replace removes every match of the pattern, so symbol is the source without its
            // prefix; with no match it equals source.
            string symbol = ProcessCodeLexer.Constants.Expansion.RegexNamespace.Replace(source.ToString(), "");

            if (modelName == null)
            {
                modelName = "";
            }

            // When the caller's model name already appears in the source, the suffix is dropped
            // and no "__" is added, so the model name is not written twice.
            if ((!string.IsNullOrEmpty(modelName) && source.Contains(modelName)))
            {
                modelName = "";
            }
            else
            {
                // A suffix is kept only when IsModelParameter accepts it; an empty name accepted
                // here falls back to DefaultModelName.
                if (pu.IsModelParameter(modelName, symbol))
                {
                    if (string.IsNullOrEmpty(modelName))
                    {
                        modelName = pu.DefaultModelName;
                    }
                }
                else
                {
                    modelName = "";
                }
                
                if (!string.IsNullOrEmpty(modelName))
                {
                    // Appends the separator, so a model name "Model1" becomes the fragment
                    // "Model1__" placed before the symbol.
                    modelName += "__";
                }
            }

            string parentNamespace = pu.ParentNamespace();

            StringBuilder bld = SumoStringBuilderCache.Acquire();
            // not valid expression
            if (!m.Success)
            {
                // An unprefixed symbol belongs to this unit, so a unit named "Tank A" adds
                // "Tank_A__" after the parent namespace.
                bld.Append("Sumo__");
                bld.Append(parentNamespace);
                bld.Append(pu.Name.Replace(" ", "_"));
                bld.Append("__");
                // The namespace is captured before the model suffix and symbol are appended, so it
                // holds only the prefix part of the name.
                nameSpace = bld.ToString();
                bld.Append(modelName);
                bld.Append(source);
            }

                // if ParentNamespace
            else if (m.Value == "Parent..")
            {
                bld.Append("Sumo__");
                // For "Parent.." the parent namespace is appended as it is, with no unit name or
                // extra separator.
                bld.Append(parentNamespace);
                nameSpace = bld.ToString();
                bld.Append(modelName);
                bld.Append(symbol);
            }
                // Root
            else if (m.Value == "Root..")
            {
                // "Root.." skips every level in between and uses the name of the top unit.
                ProcessUnit root = pu.GetRoot();
                bld.Append("Sumo__");
                bld.Append(root.Name.Replace(" ", "_"));
                bld.Append("__");
                nameSpace = bld.ToString();
                bld.Append(modelName);
                bld.Append(symbol);
            }
                // port namespace
            else
            {
                // Any other prefix is treated as a port or model name on this unit.
                var info = CalculatePortNamespace(pu, symbol, m.Value, modelName);

                // All three fields empty means the prefix matched neither a port nor a model name.
                if (string.IsNullOrEmpty(info.DecoratedName) &&
                    string.IsNullOrEmpty(info.Namespace) &&
                    string.IsNullOrEmpty(info.PipeName))
                {
                    // The fallback resolves the whole original source as a path, not just the
                    // stripped symbol.
                    var result = SumoNamespaceUtl.PathToNamespace(source, pu);
                    if (string.IsNullOrEmpty(result.Namespace))
                    {
                        throw new GUIFriendlyException(Messages.PrefixNotFound, "@ERROR_SMT_PREFIXNOTFOUND", ExceptionSource.ProcessCode)
                        {
                            Data = { [ExDataKey.CurrentPrefix] = source }
                        };
                    }

                    nameSpace = result.Namespace;
                    pipeName = result.PipeName;
                    // Returns straight away instead of through the builder's string.
                    return "Sumo__" + result.Namespace + result.Symbol;
                }

                nameSpace = info.Namespace;
                pipeName = info.PipeName;
                return info.DecoratedName;
            }

            return SumoStringBuilderCache.GetStringAndRelease(bld);
        }

        private static PortNamespaceInfo CalculatePortNamespace(this ProcessUnit pu, string symbol, string namespacePrefix,
            string modelName) // ParentNamespace(Parent.Parent..Length1.SPEED )
        {
            // Removes the ".." marker, so a prefix "Inlet.." becomes the port name "Inlet".
            string currentPrefix = namespacePrefix.Replace("..", ""); // //Parent.Parent.Length1.SPEED 
            T2 portResult = pu.ProcessPortRec(currentPrefix, null);

            if (string.IsNullOrEmpty(portResult.PipeName) &&
                string.IsNullOrEmpty(portResult.Namespace) &&
                string.IsNullOrEmpty(portResult.ProcessUnitName))
            {
                return ToPortNamespaceInfo("", "", "");
            }

            // With no pipe found, a name is built from the unit name and port, so unit "Tank" with
            // port "Inlet" gives "TankInlet".
            string pipeName = string.IsNullOrEmpty(portResult.PipeName)
                ? portResult.ProcessUnitName + currentPrefix
                : portResult.PipeName;

            StringBuilder bld = SumoStringBuilderCache.Acquire();
            bld.Append("Sumo__");
            bld.Append(portResult.Namespace);
            bld.Append(pipeName); // Argon
            bld.Append("__");
            // The identifier stops at the separator, so the reported namespace excludes the model
            // suffix and the symbol.
            string identifier = bld.ToString();
            bld.Append(modelName); // __ModelOther__1__
            bld.Append(symbol); //PressureSpecificationInTank
            return ToPortNamespaceInfo(SumoStringBuilderCache.GetStringAndRelease(bld), identifier, pipeName);
        }

        private struct PortNamespaceInfo
        {
            public string DecoratedName;
            public string PipeName;
            public string Namespace;
        }

        /// <param name="currentPrefix">sample Parent.Parent.Length1.Speed </param>
        private static T2 ProcessPortRec(this ProcessUnit currentPu, string currentPrefix, string childDirection)
        {
            // Each call checks one unit. The prefix is either a port with a connection, a model
            // name, or nothing, and connections leading outward send the search to the parent
            // unit.
            SumoCode port = currentPu.GetPort(currentPrefix);
            if (port == null)
            {
                // When the name is not a port, a model name that it maps to is used as the pipe
                // name.
                string modelName = currentPu.ToModelName(currentPrefix);

                if (!string.IsNullOrEmpty(modelName))
                {
                    return ToT2(modelName, currentPu.ParentNamespace(), currentPu.Name);
                }

                // All-empty fields tell the caller that nothing matched.
                return ToT2("", "", "");
            }

            // A port on a unit with no parent cannot lead anywhere further, so it is rejected.
            if (currentPu.Parent == null)
            {
                throw new GUIFriendlyException(Messages.PrefixNotFound, "@ERROR_SMT_PREFIXNOTFOUND",
                    ExceptionSource.ProcessCode)
                {
                    Data = { [ExDataKey.CurrentPrefix] = currentPrefix }
                };
            }

            string direction = port.GetProperty("Direction");
            // childDirection is set only by the recursive calls, so every level of the chain must
            // share the direction of the first port.
            if (childDirection != null && childDirection != direction)
            {
                throw new GUIFriendlyException(Messages.PortDirectionMissmatch, "@ERROR_SMT_PORTDIRECTIONMISMATCH",
                    ExceptionSource.ProcessCode)
                {
                    Data =
                    {
                        [ExDataKey.CodeAlternative] = childDirection,
                        [ExDataKey.Code] = direction,
                        [ExDataKey.CurrentPrefix] = currentPrefix,
                        [ExDataKey.ProcessUnit] = currentPu.Name
                    }
                };
            }

            Tuple<string, string> pipeConnection = null;

            // get pipeName.
            if (direction == "out")
            {
                // For an outgoing port, a pipe inside this unit is preferred, and Item1 is its
                // name.
                pipeConnection = currentPu.FetchInternalConnectionByFrom(currentPrefix);
                if (pipeConnection != null)
                {
                    return ToT2(pipeConnection.Item1, currentPu.ParentNamespace(), currentPu.Name);
                }
                pipeConnection = currentPu.FetchExternalConnectionByFrom(currentPrefix);
                if (pipeConnection != null)
                {
                    // An external link carries the search up one level, with Item2 naming the port
                    // or prefix to look for on the parent.
                    return ProcessPortRec(currentPu.Parent, pipeConnection.Item2, direction);
                }

                // An unconnected outgoing port gives an empty pipe name, and the caller then
                // builds one from the unit name.
                return ToT2("", currentPu.ParentNamespace(), currentPu.Name);
            }

            // Any direction other than "out" is handled as incoming.
            pipeConnection = currentPu.FetchInternalConnectionByTo(currentPrefix);

            if (pipeConnection != null)
            {
                return ToT2(pipeConnection.Item1, currentPu.ParentNamespace(), currentPu.Name);
            }

            pipeConnection = currentPu.FetchExternalConnectionByTo(currentPrefix);
            if (pipeConnection != null)
            {
                return ProcessPortRec(currentPu.Parent, pipeConnection.Item2, direction);
            }

            // Unlike an outgoing port, an incoming port with no connection is an error.
            throw new GUIFriendlyException(Messages.PipeNotFound, "@ERROR_SMT_PIPENOTFOUND",
                ExceptionSource.ProcessCode)
            {
                Data =
                {
                    [ExDataKey.CurrentPrefix] = currentPrefix,
                    [ExDataKey.ProcessUnit] = currentPu.Name,
                    [ExDataKey.ParentProcessUnit] = currentPu.Parent.Name
                }
            };
        }

        private struct T2
        {
            public string PipeName;
            public string Namespace;
            public string ProcessUnitName;
        }

        /// <summary>
        /// Every field is assigned, so the uninitialised struct local is definitely assigned before
        /// it is returned.
        /// </summary>
        private static T2 ToT2(string pipeName, string ns, string puName)
        {
            T2 t;
            t.PipeName = pipeName;
            t.Namespace = ns;
            t.ProcessUnitName = puName;
            return t;
        }

        private static PortNamespaceInfo ToPortNamespaceInfo(string decoratedName, string ns, string pipeName)
        {
            PortNamespaceInfo t;
            t.DecoratedName = decoratedName;
            t.Namespace = ns;
            t.PipeName = pipeName;
            return t;
        }
    }
}
