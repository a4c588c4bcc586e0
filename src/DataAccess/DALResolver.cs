/*
 * Finds, for a data-access interface, the first concrete class in this assembly that implements
 * it. It caches that mapping per interface and creates a new instance on every call through the
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldevo.Year_2020_Rep.DataAccess
{
    /// <summary>
    /// 数据访问接口的实现查找：每次返回本程序中实现该接口的类的新实例
    /// </summary>
    public class DALResolver
    {
        public static readonly DALResolver Instance = new DALResolver();
        private readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();

        public T Resolve<T>()
        {
            Type type;
            lock (_types)
            {
                if (!_types.TryGetValue(typeof(T), out type))
                {
                    // First throws when no class qualifies. When several qualify, whichever one
                    // GetTypes lists first is used.
                    type = typeof(DALResolver).Assembly.GetTypes().First(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
                    _types[typeof(T)] = type;
                }
            }
            return (T)Activator.CreateInstance(type);
        }
    }
}
