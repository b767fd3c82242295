/*
 * Compiles expression-tree delegates for dotted property paths and for MethodInfo calls, so later
 * calls need no reflection lookups. The path builders split on dots and walk the path segment by
 * segment, with each property's type becoming the type searched for the next segment; GetProperty
 * also searches implemented interfaces. BuildDelegate adapts a method to any delegate type T by
 * converting the arguments.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;

namespace brameRen.Common.Utils
{
    public static class ReflectionHelpers
    {
        /// <summary>
        /// For "Camera.Exposure" it reads x.Camera, then calls that object's public Exposure setter
        /// with val; it returns null when there is no public setter or when Expression.Call rejects
        /// TValue.
        /// </summary>
        public static Action<T, TValue> BuildSet<T, TValue>(string property)
        {
            string[] properties = property.Split('.');

            var type = typeof(T);
            ParameterExpression arg = Expression.Parameter(type, "x");
            ParameterExpression arg2 = Expression.Parameter(typeof(TValue), "val");

            Expression expr = arg;
            foreach (var prop in properties.Take(properties.Length - 1))
            {
                var pi = GetProperty(type, prop);
                expr = Expression.Property(expr, pi);
                type = pi.PropertyType;
            }

            var method = GetProperty(type, properties.Last()).GetSetMethod();
            if (method == null) 
                return null;
            
            try
            {
                expr = Expression.Call(expr, method, arg2);
            }
            catch (Exception)
            {
                return null;
            }

            return Expression.Lambda<Action<T, TValue>>(expr, arg, arg2).Compile();
        }

        /// <summary>
        /// Every segment becomes a getter, so "A.B" compiles to x =&gt; x.A.B.
        /// </summary>
        public static Func<T, TValue> BuildGet<T, TValue>(string property)
        {
            string[] properties = property.Split('.');

            var type = typeof(T);
            ParameterExpression arg = Expression.Parameter(type, "x");

            Expression expr = arg;
            foreach (string prop in properties)
            {
                var pi = GetProperty(type, prop);
                expr = Expression.Property(expr, pi);
                type = pi.PropertyType;
            }

            return Expression.Lambda<Func<T, TValue>>(expr, arg).Compile();
        }

        /// <summary>
        /// The lambda has no parameters, so the first segment must be a public static property of
        /// objectType; each later segment tries static first, then public instance on the previous
        /// value.
        /// </summary>
        public static Func<TValue> BuildStaticGet<TValue>(Type objectType, string property)
        {
            string[] properties = property.Split('.');

            var type = objectType;
            Expression expr = Expression.Parameter(type, "x");

            foreach (var prop in properties)
            {
                var pi = type.GetProperty(prop, BindingFlags.Public | BindingFlags.Static);
                if (pi != null)
                {
                    // A static access takes no target, so the expression built so far is dropped.
                    expr = Expression.Property(null, pi);
                }
                else
                {
                    pi = type.GetProperty(prop, BindingFlags.Public | BindingFlags.Instance);
                    expr = Expression.Property(expr, pi);
                }

                type = pi.PropertyType;
            }

            return Expression.Lambda<Func<TValue>>(expr).Compile();
        }

        /// <summary>
        /// T must be a delegate type; its Invoke parameters become the lambda's parameters, each
        /// converted to the matching method parameter type.
        /// </summary>
        public static Expression<T> BuildDelegate<T>(MethodInfo method)
        {
            var invoke = typeof(T).GetMethod("Invoke");
            var delegateParameters = invoke.GetParameters();

            var paramsOfDelegate = (from tp in delegateParameters
                                    select Expression.Parameter(tp.ParameterType, tp.Name))
                                    .ToArray();

            var methodParameters = method.GetParameters();

            if (method.IsStatic)
            {
                var paramsToPass = methodParameters
                                    .Select((p, i) => CreateParam(paramsOfDelegate, i, p))
                                    .ToArray();

                // static methods, no need for instance param
                return Expression.Lambda<T>(Expression.Call(method, paramsToPass), paramsOfDelegate);
            }

            // For instance methods, delegate parameter 0 is the target, cast to the declaring
            // type, and method parameter i reads delegate parameter i + 1: Action<object, object>
            // over Foo(string) calls ((DeclaringType)arg0).Foo((string)arg1).
            var instanceParam = Expression.Convert(paramsOfDelegate[0], method.DeclaringType);
            var parametersToPass = methodParameters
                                    .Select((p, i) => CreateParam(paramsOfDelegate, i + 1, p))
                                    .ToArray();

            return Expression.Lambda<T>(Expression.Call(instanceParam, method, parametersToPass), paramsOfDelegate);
        }

        /// <summary>
        /// Method parameters past the delegate's parameter count receive a null constant.
        /// </summary>
        static Expression CreateParam(ParameterExpression[] paramsOfDelegate, int i, ParameterInfo callParamType)
        {
            return i < paramsOfDelegate.Length
                ? (Expression)Expression.Convert(paramsOfDelegate[i], callParamType.ParameterType)
                : Expression.Constant(null);
        }

        /// <summary>
        /// Checks the type, then its interfaces recursively, because an interface's GetProperty
        /// skips members of the interfaces it extends; checkedTypes stops repeat visits, and null
        /// means not found.
        /// </summary>
        private static PropertyInfo GetProperty(Type type, string prop, List<Type> checkedTypes = null)
        {
            if (checkedTypes == null)
            {
                checkedTypes = new List<Type>();
            }
            
            if (checkedTypes.Contains(type))
            {
                return null;
            }
            
            PropertyInfo pi = type.GetProperty(prop);
            if (pi != null)
                return pi;

            checkedTypes.Add(type);

            foreach (var subType in type.GetInterfaces())
            {
                pi = GetProperty(subType, prop, checkedTypes);
                if (pi != null)
                    return pi;
            }

            return null;
        }
    }
}
