/*
 * Builds compiled delegates that create an object by calling a given constructor with arguments
 * taken from an object array. Both methods assemble the same expression tree, in which each array
 * element is read by position and converted to the matching parameter type, and differ only in the
 * delegate type they compile to.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using UniversalQuery.Framework.CustomAttribytes;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Создает делегаты для построения объекта
    /// </summary>
    public class Activator
    {
        /// <summary>
        /// Делегат для создания экземпляра объекта построением конструктора
        /// </summary>
        /// <param name="ctor">Информация о конструкторе</param>
        /// <returns>Делегат, в котором происходит инициализация объекта</returns>
        public static ObjectActivator CreateInstance(ConstructorInfo ctor)
        {
            ParameterInfo[] paramsInfo = ctor.GetParameters();

            ParameterExpression param =
                Expression.Parameter(typeof(object[]), "args");

            Expression[] argsExp = new Expression[paramsInfo.Length];
            // For a constructor (int, string) the tree becomes new X((int)args[0],
            // (string)args[1]). Converting object to a value type unboxes, so a wrongly typed
            // element or a null for a value-type parameter throws when the delegate runs, and an
            // array shorter than the parameter list throws IndexOutOfRangeException.
            for (int i = 0; i < paramsInfo.Length; i++)
            {
                Expression index = Expression.Constant(i);
                Type paramType = paramsInfo[i].ParameterType;
                Expression paramAccessorExp = Expression.ArrayIndex(param, index);
                Expression paramCastExp = Expression.Convert(paramAccessorExp, paramType);
                argsExp[i] = paramCastExp;
            }
            NewExpression newExp = Expression.New(ctor, argsExp);
            // The delegate type must take a single object[] and return a type the constructed
            // object fits, or Expression.Lambda throws ArgumentException.
            var lambda = Expression.Lambda(typeof(ObjectActivator), newExp, param);

            return (ObjectActivator)lambda.Compile();
        }

        /// <summary>
        /// Same tree as the non-generic overload, typed as ObjectActivator&lt;T&gt;.
        /// </summary>
        public static ObjectActivator<T> CreateInstance<T>(ConstructorInfo ctor)
        {
            ParameterInfo[] paramsInfo = ctor.GetParameters();

            ParameterExpression param =
                Expression.Parameter(typeof(object[]), "args");

            Expression[] argsExp = new Expression[paramsInfo.Length];
            for (int i = 0; i < paramsInfo.Length; i++)
            {
                Expression index = Expression.Constant(i);
                Type paramType = paramsInfo[i].ParameterType;
                Expression paramAccessorExp = Expression.ArrayIndex(param, index);
                Expression paramCastExp = Expression.Convert(paramAccessorExp, paramType);
                argsExp[i] = paramCastExp;
            }
            NewExpression newExp = Expression.New(ctor, argsExp);
            var lambda = Expression.Lambda(typeof(ObjectActivator<T>), newExp, param);

            return (ObjectActivator<T>)lambda.Compile();
        }
    }
}
