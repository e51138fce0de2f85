/*
 * Initializes an object by calling one of its public methods once for each child element of the
 * configuration node. It acts only on a node whose hint starts with "listEx:"; the rest of the
 * hint is the method name. Within each call element, attributes supply string arguments and child
 * elements supply objects built by the factory. Arguments are matched by name to the parameters of
 * exactly one overload, then converted to the parameter types through the factory's ConvertObject.
 * For example, `<x hint="listEx:Add"><call name="a" priority="2"/></x>` calls Add(string name, int
 * priority) with "a" and 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
    public class InvokeMethodPassMultipleArgs : ObjectInitializerBase
    {
        private const string HintMark = "listEx:";

        public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
        {
            var hint = node.Attribute(HintAttributeName)?.Value;
            // Returning false lets the factory offer the node to the next initializer. The prefix
            // check ignores case, so "ListEx:" also matches.
            if (hint.IsNullOrEmpty() || !hint.StartsWith(HintMark, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            try
            {
                // A hint of just "listEx:" leaves an empty name, which fails the next assertion.
                var methodName = hint.Substring(HintMark.Length);
                Assert.IsNotNullOrEmpty(methodName, "Method name should not be null.");

                var targetType = targetObj.GetType();
                var targetMethods = targetType
                    .GetMethods(PublicInstanceFlag)
                    .Where(m => m.Name.EqualsOrdinalIgnoreCase(methodName))
                    .ToList();
                if (targetMethods.Count == 0)
                {
                    throw new InvalidOperationException($"Unable to find public methods '{methodName}' in {targetType.FullName} type.");
                }

                var callIndex = -1;
                // Each child element is one method call, run in document order. A node with no
                // child elements is accepted without making any call.
                foreach (var callSpecNode in node.Elements())
                {
                    callIndex++;
                    try
                    {
                        // Argument names ignore case, matching the case-insensitive comparison of
                        // parameter names below.
                        var argDescriptors = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        AddAttributeDescriptors(callSpecNode, argDescriptors);
                        AddInnerNodeDescriptors(callSpecNode, argDescriptors, factoryHelper);
                        // A call element with neither attributes nor child elements fails, so
                        // parameterless overloads can never be chosen.
                        Assert.IsTrue(argDescriptors.Count > 0, "Call descriptor contains no arguments.");

                        var targetMethodInfo = FindMatchingMethodOverload(targetMethods, argDescriptors);
                        InvokeMethod(targetMethodInfo, targetObj, argDescriptors, factoryHelper);
                    }
                    catch (Exception ex)
                    {
                        // callIndex is zero-based, so the first call element reports index 0. The
                        // inner exception is wrapped again with the node path by the outer catch.
                        throw new InvalidOperationException($"Unable to invoke method by invocation descriptor node. Invocation index: {callIndex}.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Unable to initialize object by method call. Node path: {node.GetNodePath()}.", ex);
            }

            return true;
        }

        private void AddAttributeDescriptors(XElement callSpec, Dictionary<string, object> argDescriptors)
        {
            // We do not parse an attribute as an argument value and keep it a string
            foreach (var attrNode in callSpec.Attributes())
            {
                var argName = attrNode.Name.LocalName;
                var argValue = attrNode.Value;
                // Dictionary.Add throws when the same name appears twice, for example as an
                // attribute and as a child element. That aborts the call.
                argDescriptors.Add(argName, argValue);
            }
        }

        private void AddInnerNodeDescriptors(XElement callSpec, Dictionary<string, object> argDescriptors, IFactoryHelper factoryHelper)
        {
            foreach (var argNode in callSpec.Elements())
            {
                var argName = argNode.Name.LocalName;
                // Goes back through the factory, so the child can be any object definition,
                // including a shared singleInstance object.
                var argValue = factoryHelper.CreateObject(argNode);
                argDescriptors.Add(argName, argValue);
            }
        }

        private MethodInfo FindMatchingMethodOverload(List<MethodInfo> methodOverloads, Dictionary<string, object> argDescriptors)
        {
            var argsCount = argDescriptors.Count;
            // Only overloads whose parameter count equals the number of supplied arguments are
            // considered.
            var argCountCandidates = methodOverloads.Where(o => o.GetParameters().Length == argsCount).ToList();
            Assert.IsTrue(argCountCandidates.Count > 0, c => $"Unable to find method overload with {c} arguments.", argsCount);
            MethodInfo matchingMethodInfo = null;
            foreach (var methodInfo in argCountCandidates)
            {
                var methodArgCandidates = methodInfo.GetParameters();
                // With equal counts, distinct parameter names and every name present, each
                // argument maps to exactly one parameter, and no argument is left unused.
                var matchesAllParamNames = methodArgCandidates.All(parameterInfo => argDescriptors.ContainsKey(parameterInfo.Name));
                if (matchesAllParamNames)
                {
                    // Two overloads with the same parameter names but different types are
                    // ambiguous and rejected, rather than one being picked.
                    Assert.IsTrue(matchingMethodInfo == null, "More than one overload with same parameters set was found.");
                    matchingMethodInfo = methodInfo;
                }
            }

            Assert.IsNotNull(matchingMethodInfo, "Unable to find matching overload. Check parameter names.");

            return matchingMethodInfo;
        }

        private void InvokeMethod(MethodInfo methodInfo, object targetObject, Dictionary<string, object> argDescriptors, IFactoryHelper helper)
        {
            var argTypes = methodInfo.GetParameters();
            var invocationArgs = new object[argTypes.Length];
            for (var index = 0; index < argTypes.Length; index++)
            {
                var argType = argTypes[index];
                var value = argDescriptors[argType.Name];
                // Conversion is by parameter type, so the attribute string "2" becomes the int 2
                // for an int parameter.
                invocationArgs[index] = helper.ConvertObject(value, argType.ParameterType);
            }

            methodInfo.Invoke(targetObject, invocationArgs);
        }
    }
}
