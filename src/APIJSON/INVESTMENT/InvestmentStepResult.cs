/*
 * Scenario steps made of LineData entries, each holding a text line and optional start and end
 * action names with string parameters. GetStartAction and GetEndAction turn a name into a delegate
 * that finds a public method with that name on the given Type through reflection and invokes it on
 * the given instance. They also store the delegate in startActionMethod or endActionMethod. The
 * method lookup runs each time the delegate is called, not when it is built.
 */
using System;
using System.Reflection;

namespace APIJSON.INVESTMENT
{
    [Serializable]
    public class InvestmentStepResult
    {
        public ScenarioStep[] investmentScenarioStep;
    }

    [Serializable]
    public class ScenarioStep
    {
        public bool isSecretary;
        
        public string characterId;
        
        public LineData[] linesData;
    }

    [Serializable]
    public class LineData
    {
        public string line;

        public string startAction;

        public ActionParameter[] startActionParameters;

        public string endAction;

        public ActionParameter[] endActionParameters;

        public Action startActionMethod;

        public Action endActionMethod;

        
        /// <summary>
        /// Copies each parameter's string value into an object array, keeping the order. Reflection
        /// then passes them as string arguments, so the target method must accept that many
        /// string-compatible parameters.
        /// </summary>
        object[] GetParameters(ActionParameter[] parameters)
        {
            object[] objects = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                objects[i] = parameters[i].value;
            }

            return objects;
        }
        
        /// <summary>
        /// Returns null when no start action name is set, so callers must check the result before
        /// invoking it.
        /// </summary>
        public Action GetStartAction<T>(T instance, Type type)
        {
            if (!string.IsNullOrEmpty(startAction))
            {
                startActionMethod = () =>
                {
                    // Type.GetMethod(string) finds only public methods and throws
                    // AmbiguousMatchException when overloads share the name.
                    MethodInfo method = type.GetMethod(startAction);
                    // A null or empty parameter list leads to a parameterless call, with null
                    // passed to Invoke.
                    if (startActionParameters != null && startActionParameters.Length > 0)
                    {
                        method.Invoke(instance, GetParameters(startActionParameters));
                    }
                    else
                    {
                        method.Invoke(instance, null);
                    }
                };

                return startActionMethod;
            }

            return null;
        }
        
        /// <summary>
        /// Mirrors GetStartAction, but uses the end action name and parameters and stores the
        /// delegate in endActionMethod.
        /// </summary>
        public Action GetEndAction<T>(T instance, Type type)
        {
            if (!string.IsNullOrEmpty(endAction))
            {
                endActionMethod = () =>

                {
                    MethodInfo method = type.GetMethod(endAction);
                    if (endActionParameters != null && endActionParameters.Length > 0)
                    {
                        method.Invoke(instance, GetParameters(endActionParameters));
                    }
                    else
                    {
                        method.Invoke(instance, null);
                    }
                };

                return endActionMethod;
            }

            return null;
        }
    }

    [Serializable]
    public class ActionParameter
    {
        public string value;
    }
}
