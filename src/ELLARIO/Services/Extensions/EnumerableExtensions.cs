/*
 * Collection and enum helpers. ForEach and IsNullOrEmpty treat a null sequence as empty. The enum
 * helpers read DescriptionAttribute text through reflection and fall back to the member name when
 * there is none. GetEnumListItem walks an enum type's fields and builds one EnumDto per member
 * from its integer value and that description text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ELLARIO.Services.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // A null source or a null action makes the call a silent no-op instead of throwing.
            if (source.IsNullOrEmpty() || action == null)
            {
                return;
            }

            foreach (T t in source)
            {
                action(t);
            }
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return (source == null) || !source.Any();
        }

        /// <summary>
        /// 获取枚举值的描述.
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDesc(this Enum enumValue)
        {
            // enumValue must be a single defined member. For an undefined number or a combined
            // flags value, ToString yields text that matches no field, so GetField returns null
            // and the next call throws.
            string value = enumValue.ToString();
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(value);
            object[] objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return value;
            System.ComponentModel.DescriptionAttribute descriptionAttribute = (System.ComponentModel.DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }

        /// <summary>
        /// 获取枚举的说明.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetEnumDesc(this Type enumType, object val)
        {
            // Enum.GetName returns null for a value with no member (for example 99 in an enum that
            // lacks it), and that case yields an empty string.
            var name = Enum.GetName(enumType, val); //获取字值
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            var field = enumType.GetField(name);
            // The first DescriptionAttribute wins; with none present, the member name is returned.
            var objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true); //获取描述属
            if (objs.Length > 0)
            {
                System.ComponentModel.DescriptionAttribute descriptionAttribute = objs[0] as System.ComponentModel.DescriptionAttribute; //获取枚举成员说明
                if (descriptionAttribute != null)
                {
                    return descriptionAttribute.Description;
                }
            }

            return name;
        }

        /// <summary>
        /// 获取枚类的描述集合
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<EnumDto> GetEnumListItem(this Type type)
        {
            List<EnumDto> lt = new List<EnumDto>();
            // GetFields returns public fields. On an enum these are the static members plus the
            // instance value__ field, which is skipped here because its type is the underlying
            // integer, not the enum.
            foreach (var attr in type.GetFields())
            {
                if (attr.FieldType.IsEnum)
                {
                    // Enum members are static fields, so GetValue needs no instance.
                    var val = attr.GetValue(null);
                    var tenum = (Enum)val;
                    // Convert.ToInt32 throws OverflowException for a member of a long or uint enum
                    // whose value does not fit in an int.
                    int intVal = Convert.ToInt32(tenum);
                    var txt = tenum.GetEnumDesc();
                    // Code is never filled here; only Value and Description are set.
                    lt.Add(new EnumDto { Value = intVal, Description = txt });
                }
            }
            return lt;
        }

        /// <summary>
        /// 返回基本信息
        /// </summary>
        public class EnumDto
        {
            public string Code { get; set; }
            public int Value { get; set; }
            public string Description { get; set; }
        }

    }
}
