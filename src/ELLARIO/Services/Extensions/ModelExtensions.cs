/*
 * Copies values between objects by matching public property names, for example turning an
 * anonymous object into an entity. ToModel creates a fresh T and passes it to UpdateFrom, which
 * walks the source's properties and copies each one the target can accept.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ELLARIO.Services.Extensions
{
    public static class ModelExtensions
    {
        /// <summary>
        /// 将匿名类型转换成指定类型的数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">匿名类型对象</param>
        /// <returns>转换后的数据</returns>
        public static T ToModel<T>(this object source) where T : new()
        {
            if (source == null)
            {
                return default(T);
            }

            // A null source gives default(T), which is null for reference types, rather than an
            // empty instance.
            return new T().UpdateFrom(source);
        }

        /// <summary>
        /// 根据源数据更新数据.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target">目标数据</param>
        /// <param name="source">源数据</param>
        /// <param name="copyPropertyName">赋值属性字段</param>
        /// <returns>更新后的目标数据</returns>
        public static T UpdateFrom<T>(this T target, object source, params string[] copyPropertyName)
        {
            if (target == null)
            {
                return default(T);
            }

            if (source == null)
            {
                return target;
            }

            // Properties are looked up on the static type T, not on target's runtime type. So when
            // T is a base type, properties declared only on a subclass are not set.
            var targetType = typeof(T);
            var properties = source.GetType().GetProperties();
            foreach (PropertyInfo info in properties)
            {
                // An empty name list copies every matching property; a non-empty list copies only
                // the listed names, compared case-sensitively.
                if ((copyPropertyName != null) && (copyPropertyName.Length > 0))
                {
                    if (!copyPropertyName.Contains(info.Name))
                    {
                        continue;
                    }
                }

                PropertyInfo tp = targetType.GetProperty(info.Name, BindingFlags.Public | BindingFlags.Instance);
                // A value is copied only when the target has a writable public instance property
                // of that name whose type accepts the source type. For example, int into int? is
                // copied, but int? into int or int into long is skipped without error.
                if ((tp != null) && tp.CanWrite && tp.PropertyType.IsAssignableFrom(info.PropertyType))
                {
                    tp.SetValue(target, info.GetValue(source, null), null);
                }
            }

            return target;
        }
    }
}
