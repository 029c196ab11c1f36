/*
 * Turns text (name/value pairs, keywords and dotted field paths) into LINQ expression trees, so
 * filters and sort orders can be chosen at run time. WhereDynamic matches each pair's name against
 * the element type's properties, parses the value with Convert.ChangeType and ANDs the resulting
 * comparisons into one Where lambda. The LikeQueryable overloads OR one wildcard string test per
 * chosen field, and OrderByQueryable builds a key selector from a property path. No state is
 * shared between calls; each builder makes its own lambda parameter and returns either a composed
 * query or the source unchanged.
 */
using ELLARIO.Domain;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Linq
{
    public static class LinqExtensions
    {
        /// <summary>
        /// 動態組合Where條件
        /// (欄位寫法=> fieldName=content)
        /// (小於寫法=> fieldName<content)
        /// (大於寫法=> fieldName>content)
        /// (文字等於寫法=> fieldName=content)
        /// (文字部分等於寫法=> fieldName=%content%)
        /// (字串時間小於寫法(自動+1天)=> fieldName<=2015/11/21)
        /// (日期等於寫法=> fieldName=2015/11/21)
        /// (分群寫法=> fieldName=1,2,3,4 )
        /// </summary>
        public static IQueryable<TSource> WhereDynamic<TSource>
        (this IQueryable<TSource> source, NameValueCollection nameValues) where TSource : class
        {
            // Count is read before anything else, so a null collection throws a
            // NullReferenceException here, while an empty one returns source untouched.
            if (nameValues.Count > 0)
            {
                // This parameter object is passed into GetExpressionBody, so every property access
                // in the body refers to the same parameter the lambda below declares.
                ParameterExpression param = Expression.Parameter(typeof(TSource), "c");
                // GetExpressionBody returns null when no pair produced a condition, for example
                // when every key names an unknown property or every value failed to parse; then no
                // Where is added.
                Expression body = GetExpressionBody(param, nameValues);
                if (body != null)
                {
                    Expression<Func<TSource, bool>> expression = Expression.Lambda<Func<TSource, bool>>(body, param);
                    return source.Where(expression);
                }
            }
            return source;
        }

        /// <summary>
        /// 取得Expression字串
        /// </summary>
        private static Expression GetExpressionBody(ParameterExpression param, NameValueCollection nameValues)
        {
            List<Expression> body = new List<Expression>();
            if (nameValues.Count > 0)
            {
                // Property names are the dictionary keys, so a pair applies only when its name,
                // minus any comparison suffix, matches a property exactly, case included; other
                // keys are ignored without error.
                Dictionary<string, PropertyInfo> properties = param.Type.GetRuntimeProperties().ToDictionary(z => z.Name);
                // Reading a key that was added several times returns its values joined with
                // commas, so repeated Id pairs with values 1 and 2 reach the list branch below as
                // "1,2".
                foreach (string key in nameValues.AllKeys)
                {
                    // The comparison operator travels in the key, not the value: key "Age>=" with
                    // value "18" becomes c.Age >= 18.
                    if (key.EndsWith(">") || key.EndsWith(">="))//大於
                    {
                        bool Equal = key.EndsWith(">=");
                        // TrimEnd removes every trailing character in its set, so "Age>=" becomes
                        // "Age>" and then "Age"; a key like "Age>>" also reduces to "Age".
                        string bKey = Equal ? key.TrimEnd('=').TrimEnd('>') : key.TrimEnd('>');
                        if (properties.ContainsKey(bKey) && nameValues[key].Length > 0)
                        {
                            Type ReturnType = properties[bKey].GetMethod.ReturnType;
                            if (ReturnType == typeof(string)) continue; //string直接略過 因為只有日期有可能是大於
                            MemberExpression bMemberExpression = Expression.Property(param, bKey);
                            // Convert.ChangeType handles plain targets such as int or DateTime but
                            // throws for a Nullable<T> target, so for nullable properties this try
                            // fails and the next branch parses against T instead.
                            if (TryParser(nameValues[key], ReturnType, out Object ConvertValue))
                            {
                                body.Add(AddGreaterGreaterThan(bMemberExpression, Expression.Constant(ConvertValue, ReturnType), Equal));
                            }
                            else if (properties[bKey].GetMethod.ReturnType.GenericTypeArguments.Count() > 0 &&
                                TryParser(nameValues[key], properties[bKey].GetMethod.ReturnType.GenericTypeArguments[0], out ConvertValue))
                            {
                                // The constant holds the parsed underlying value but keeps the
                                // property's nullable type, so both operands share one type as the
                                // comparison factory requires.
                                body.Add(AddGreaterGreaterThan(bMemberExpression, Expression.Constant(ConvertValue, ReturnType), Equal));
                            }
                            else if (ReturnType == typeof(DateTime?))
                            {
                                // Reached only when neither parse worked for a DateTime? property;
                                // the text goes to the ToDateTime extension, and a result with no
                                // value becomes the default DateTime.
                                DateTime dateTime = nameValues[key].ToDateTime().GetValueOrDefault();
                                body.Add(AddGreaterGreaterThan(bMemberExpression, Expression.Constant(dateTime, typeof(DateTime?)), Equal));
                            }
                        }
                    }
                    else if (key.EndsWith("<") || key.EndsWith("<="))//小於
                    {
                        bool Equal = key.EndsWith("<=");
                        // Same suffix stripping as the greater-than branch: "Date<=" becomes
                        // "Date".
                        string bKey = Equal ? key.TrimEnd('=').TrimEnd('<') : key.TrimEnd('<');
                        if (properties.ContainsKey(bKey) && nameValues[key].Length > 0)
                        {
                            Type ReturnType = properties[bKey].GetMethod.ReturnType;
                            if (ReturnType == typeof(string)) continue; //string直接略過 因為只有日期有可能是小於
                            MemberExpression bMemberExpression = Expression.Property(param, bKey);
                            if (TryParser(nameValues[key], ReturnType, out Object ConvertValue))
                            {
                                // Dates arrive as year/month/day only, so the bound is pushed one
                                // day forward to keep the whole end day. "Date<=2015/11/21"
                                // compares as less than 2015/11/22 00:00.
                                if (ReturnType == typeof(DateTime)) ConvertValue = ((DateTime)ConvertValue).AddDays(1);//時間特別處理 因為時間比較都有含時分秒 而目前前端只有年月日 會讓小於等於的條件縮小
                                // The DateTime bound has already moved a day forward, so the
                                // comparison is forced to strict less-than; a bare "<" also gets
                                // the extra day, so "Date<2015/11/21" and "Date<=2015/11/21" both
                                // give c.Date < 2015/11/22. Other types keep the operator as
                                // written: "Age<=30" stays c.Age <= 30.
                                body.Add(AddGreaterLessThan(bMemberExpression, Expression.Constant(ConvertValue, ReturnType), Equal && ReturnType != typeof(DateTime)));
                            }
                            else if (properties[bKey].GetMethod.ReturnType.GenericTypeArguments.Count() > 0 &&
                                TryParser(nameValues[key], properties[bKey].GetMethod.ReturnType.GenericTypeArguments[0], out ConvertValue))
                            {
                                // DateTime? gets the same extra day, judged by the type argument
                                // because ReturnType itself is the nullable type.
                                if (properties[bKey].GetMethod.ReturnType.GenericTypeArguments[0] == typeof(DateTime))
                                    ConvertValue = ((DateTime)ConvertValue).AddDays(1);
                                body.Add(AddGreaterLessThan(bMemberExpression, Expression.Constant(ConvertValue, ReturnType), Equal && properties[bKey].GetMethod.ReturnType.GenericTypeArguments[0] != typeof(DateTime)));
                            }
                            else if (ReturnType == typeof(DateTime?))
                            {
                                // This last fallback also adds the day and always uses strict
                                // less-than.
                                DateTime dateTime = nameValues[key].ToDateTime().GetValueOrDefault().AddDays(1);
                                body.Add(AddGreaterLessThan(bMemberExpression, Expression.Constant(dateTime, typeof(DateTime?)), false));
                            }
                        }

                    }
                    else if (properties.ContainsKey(key) && nameValues[key].Length > 0)//正常
                    {
                        // Keys without a comparison suffix become match tests, with the form
                        // chosen by the property type and the shape of the value.
                        MemberExpression bMemberExpression = Expression.Property(param, key);
                        Type ReturnType = properties[key].GetMethod.ReturnType;
                        // String properties never reach the list or parsing branches below, so a
                        // comma in a string value is matched literally.
                        if (ReturnType == typeof(string))
                        {
                            // Trim strips every leading and trailing percent sign, so "%%abc%"
                            // searches for "abc"; the original value's ends pick the test: "%abc%"
                            // Contains, "%abc" EndsWith, "abc%" StartsWith, "abc" equality. A
                            // value of just "%" becomes Contains("").
                            string ConvertString = nameValues[key].Trim('%');
                            ConstantExpression constaExpression = Expression.Constant(ConvertString, ReturnType);
                            if (nameValues[key].StartsWith("%") && nameValues[key].EndsWith("%"))
                                body.Add(Expression.Call(bMemberExpression, "Contains", null, constaExpression));
                            else if (nameValues[key].StartsWith("%"))
                                body.Add(Expression.Call(bMemberExpression, "EndsWith", null, constaExpression));
                            else if (nameValues[key].EndsWith("%"))
                                body.Add(Expression.Call(bMemberExpression, "StartsWith", null, constaExpression));
                            else
                                body.Add(Expression.Equal(bMemberExpression, constaExpression));
                        }
                        /*傳進來的key1,2,3,4,5*/
                        else if(nameValues[key].IndexOf(",") > 0)
                        {
                            // IndexOf must be above 0, so a value starting with a comma such as
                            // ",5" falls through to single-value parsing. Only short, int and long
                            // get a list test; their nullable forms and all other types add no
                            // condition for a comma value.
                            if (ReturnType == typeof(short))
                            {
                                // Pieces that fail to convert are dropped, so "1,x,3" becomes [1,
                                // 3]; when none survive, Any is false and the key adds no
                                // condition. Otherwise the test is list.Contains(c.Field).
                                List<short> ConvertShort = TryParser<short>(nameValues[key]);
                                if (ConvertShort.Any())
                                    body.Add(Expression.Call(Expression.Constant(ConvertShort, typeof(List<short>)), "Contains", null, bMemberExpression));
                            }
                            else if (ReturnType == typeof(int))
                            {
                                List<int> ConvertInt = TryParser<int>(nameValues[key]);
                                if (ConvertInt.Any())
                                    body.Add(Expression.Call(Expression.Constant(ConvertInt, typeof(List<int>)), "Contains", null, bMemberExpression));
                            }
                            else if (ReturnType == typeof(long))
                            {
                                List<long> ConvertLong = TryParser<long>(nameValues[key]);
                                if (ConvertLong.Any())
                                    body.Add(Expression.Call(Expression.Constant(ConvertLong, typeof(List<long>)), "Contains", null, bMemberExpression));
                            }
                        }
                        else if (TryParser(nameValues[key], ReturnType, out Object ConvertObject))
                        {
                            // A value that fails both parses, such as "abc" for an int property,
                            // adds no condition and raises no error.
                            body.Add(Expression.Equal(bMemberExpression, Expression.Constant(ConvertObject, ReturnType)));
                        }
                        else if (ReturnType.GenericTypeArguments.Count() > 0 && TryParser(nameValues[key], ReturnType.GenericTypeArguments[0], out ConvertObject))
                        {
                            // Same nullable handling as the comparison branches: "5" for an int?
                            // property parses as int and is wrapped in a constant of type int?.
                            body.Add(Expression.Equal(bMemberExpression, Expression.Constant(ConvertObject, ReturnType)));
                        }
                    }
                }
            }
            // Conditions are joined with AndAlso left to right, so three conditions give (first &&
            // second) && third and a row must satisfy all of them.
            if (body.Count > 0)
                return body.Aggregate(Expression.AndAlso);
            return null;
        }

        /// <summary>
        /// 字串轉型
        /// </summary>
        private static List<T> TryParser<T>(string value)
        {
            // Empty pieces, as in "1,,2" or a trailing comma, fail conversion and are skipped like
            // other bad items.
            string[] TmpString = value.Split(',');
            List<T> TmpObject = new List<T>();
            foreach (string IndexString in TmpString)
            {
                try
                {
                    // Each piece is converted on its own and any exception is swallowed, so one
                    // bad item never discards the rest of the list.
                    T ConvertValue = (T)Convert.ChangeType(IndexString, typeof(T));
                    TmpObject.Add(ConvertValue);
                }
                catch { }
            }
            return TmpObject;
        }

        /// <summary>
        /// 字串轉型
        /// </summary>
        private static bool TryParser(string value, Type outType, out Object dValue)
        {
            try
            {
                // Convert.ChangeType reads numbers and dates in the current culture's format; any
                // failure, including a Nullable target, yields false with a null value instead of
                // an exception.
                dValue = Convert.ChangeType(value, outType);
                return true;
            }
            catch
            {
                dValue = null;
                return false;
            }
        }

        /// <summary>
        /// 組成大於大於等於的表達式
        /// </summary>
        private static Expression AddGreaterGreaterThan(Expression exleft, Expression exright, bool Equal)
        {
            // Both operands must have the same type, which the callers ensure by building the
            // constant with the property's type.
            if (Equal) return Expression.GreaterThanOrEqual(exleft, exright);
            return Expression.GreaterThan(exleft, exright);
        }

        /// <summary>
        /// 組成小於小於等於的表達式
        /// </summary>
        private static Expression AddGreaterLessThan(Expression exleft, Expression exright, bool Equal)
        {
            // Callers pass Equal as false for DateTime bounds, since those were already moved one
            // day forward.
            if (Equal) return Expression.LessThanOrEqual(exleft, exright);
            return Expression.LessThan(exleft, exright);
        }

        /// <summary>
        /// ToList 但會加上一個
        /// </summary>
        public static List<TSource> ToListAndAddEmpty<TSource>(this IQueryable<TSource> source) where TSource : class
        {
            // ToList runs the query at once; the blank element is added to the materialised list,
            // not to the query.
            List<TSource> nSources = source.ToList();
            // Activator.CreateInstance<TSource> needs a public parameterless constructor and
            // throws MissingMethodException without one; the new element is always last in the
            // list.
            TSource newObject = Activator.CreateInstance<TSource>();
            nSources.Add(newObject);
            return nSources;
        }

        /// <summary>
        /// ToList 但會加上一個
        /// </summary>
        public static List<TSource> ToListAndAddEmpty<TSource>(this IEnumerable<TSource> source) where TSource : class
        {
            // Same as the queryable version, but the in-memory sequence is enumerated once by
            // ToList.
            List<TSource> nSources = source.ToList();
            TSource newObject = Activator.CreateInstance<TSource>();
            nSources.Add(newObject);
            return nSources;
        }

        /// <summary>
        /// 多欄位Like搜尋
        /// </summary>
        /// <param name="keyword">關鍵字</param>
        /// <param name="keySelector">欄位</param>
        public static IQueryable<TSource> LikeQueryable<TSource, TKey>(this IQueryable<TSource> source,
            string keyword, params Expression<Func<TSource, TKey>>[] keySelector)
        {
            // The catch below swallows any failure while building the filter, and source is
            // reassigned only at the end, so an error returns the query unfiltered instead of
            // throwing.
            try
            {
                ParameterExpression param = Expression.Parameter(typeof(TSource), "c");

                Expression rightex = null;

                List<Expression> ex = new List<Expression>();
                foreach (Expression<Func<TSource, TKey>> selector in keySelector)
                {
                    // A selector body prints as its parameter name followed by the member path,
                    // e.g. c => c.Teacher.Name gives "c.Teacher.Name"; index 0 is that name and is
                    // skipped, and the rest is rebuilt on this method's own parameter so all
                    // selectors share one lambda parameter.
                    string[] keyArray = selector.Body.ToString().Split('.');
                    // A body that is not a plain member chain, such as a method call or a
                    // conversion, yields a piece that is not a property name, so
                    // Expression.Property throws and the catch leaves source unfiltered.
                    var memberExpression = Expression.Property(param, keyArray[1]);
                    for (int index = 2; index < keyArray.Count(); index++)
                    {
                        memberExpression = Expression.Property(memberExpression, keyArray[index]);
                    }
                    // Non-string members are skipped without error, so selectors with no string
                    // member add no filter.
                    if (memberExpression.Type == typeof(string))
                    {
                        // A null keyword throws here and is swallowed by the catch; an empty
                        // keyword produces equality with "", matching only empty fields.
                        string likeKeyword = keyword.Trim('%');
                        ConstantExpression constaExpression = Expression.Constant(likeKeyword, typeof(string));
                        //如果左右都是% 使用包含Contains方法                       
                        if (keyword.StartsWith("%") && keyword.EndsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "Contains", null, constaExpression));
                        //如果 左邊是% 使用結尾是EndsWith方法 
                        else if (keyword.StartsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "EndsWith", null, constaExpression));
                        //如果 右邊是% 使用開頭是StartsWith方法 
                        else if (keyword.EndsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "StartsWith", null, constaExpression));
                        else
                            ex.Add(Expression.Equal(memberExpression, constaExpression));
                    }
                }
                // Field tests are joined with OrElse, so a row matches when any field passes: for
                // fields Name and Nick with keyword "ann", c.Name == "ann" || c.Nick == "ann".
                rightex = ex.Count > 0 ? ex.Aggregate(Expression.OrElse) : null;

                if (rightex != null)
                {
                    var expression = Expression.Lambda<Func<TSource, bool>>(rightex, param);
                    source = source.Where(expression);
                }
            }
            catch { }
            return source;
        }

        /// <summary>
        /// 多欄位Like搜尋
        /// </summary>
        /// <param name="keyword">關鍵字</param>
        /// <param name="keyField">欄位</param>
        public static IQueryable<TSource> LikeQueryable<TSource>(this IQueryable<TSource> source,
            string keyword, params string[] keyField)
        {
            try
            {
                //c=>c.Name=="keyword"
                ParameterExpression param = Expression.Parameter(typeof(TSource), "c");
                Expression rightex = null;

                List<Expression> ex = new List<Expression>();
                foreach (string key in keyField)
                {
                    // Here the path arrives as text, so every piece from index 0 is a property
                    // name: "Teacher.Name" builds c.Teacher.Name. An unknown name makes
                    // Expression.Property throw, and the catch returns source unfiltered.
                    string[] keyArray = key.Split('.');
                    var memberExpression = Expression.Property(param, keyArray[0]);
                    for (int index = 1; index < keyArray.Count(); index++)
                    {
                        memberExpression = Expression.Property(memberExpression, keyArray[index]);
                    }
                    if (memberExpression.Type == typeof(string))
                    {
                        string likeKeyword = keyword.Trim('%');
                        ConstantExpression constaExpression = Expression.Constant(likeKeyword, typeof(string));
                        //如果左右都是% 使用包含Contains方法                       
                        if (keyword.StartsWith("%") && keyword.EndsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "Contains", null, constaExpression));
                        //如果 左邊是% 使用結尾是EndsWith方法 
                        else if (keyword.StartsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "EndsWith", null, constaExpression));
                        //如果 右邊是% 使用開頭是StartsWith方法 
                        else if (keyword.EndsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "StartsWith", null, constaExpression));
                        else
                            ex.Add(Expression.Equal(memberExpression, constaExpression));
                    }
                }
                // An empty keyField array leaves ex empty, so no Where is added.
                rightex = ex.Count > 0 ? ex.Aggregate(Expression.OrElse) : null;

                if (rightex != null)
                {
                    var expression = Expression.Lambda<Func<TSource, bool>>(rightex, param);
                    source = source.Where(expression);
                }
            }
            catch { }
            return source;
        }

        /// <summary>
        /// 多欄位Like搜尋 (選定物件中的欄位)
        /// </summary>
        /// <param name="keyword">關鍵字</param>
        /// <param name="keyField">欄位</param>
        public static IQueryable<TSource> LikeQueryable<TSource, TKey>(this IQueryable<TSource> source,
            string keyword, string keyField, params Expression<Func<TSource, TKey>>[] keySelector)
        {
            try
            {
                ParameterExpression param = Expression.Parameter(typeof(TSource), "c");

                Expression rightex = null;

                List<Expression> ex = new List<Expression>();
                foreach (Expression<Func<TSource, TKey>> selector in keySelector)
                {
                    // Selectors here point at the containing object rather than the string field;
                    // the path is rebuilt as in the first overload, dropping the parameter name at
                    // index 0.
                    string[] keyArray = selector.Body.ToString().Split('.');
                    var memberExpression = Expression.Property(param, keyArray[1]);
                    for (int index = 2; index < keyArray.Count(); index++)
                    {
                        memberExpression = Expression.Property(memberExpression, keyArray[index]);
                    }
                    // keyField is appended to each selected path. Selector c => c.Teacher with
                    // keyField "Name" searches c.Teacher.Name.
                    memberExpression = Expression.Property(memberExpression, keyField);
                    // Only the appended field's type is checked: when keyField names a non-string
                    // property that selector is skipped, and when it names no property at all the
                    // whole filter is dropped by the catch.
                    if (memberExpression.Type == typeof(string))
                    {
                        string likeKeyword = keyword.Trim('%');
                        ConstantExpression constaExpression = Expression.Constant(likeKeyword, typeof(string));
                        //如果左右都是% 使用包含Contains方法                       
                        if (keyword.StartsWith("%") && keyword.EndsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "Contains", null, constaExpression));
                        //如果 左邊是% 使用結尾是EndsWith方法 
                        else if (keyword.StartsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "EndsWith", null, constaExpression));
                        //如果 右邊是% 使用開頭是StartsWith方法 
                        else if (keyword.EndsWith("%"))
                            ex.Add(Expression.Call(memberExpression, "StartsWith", null, constaExpression));
                        else
                            ex.Add(Expression.Equal(memberExpression, constaExpression));
                    }
                }
                rightex = ex.Count > 0 ? ex.Aggregate(Expression.OrElse) : null;

                if (rightex != null)
                {
                    var expression = Expression.Lambda<Func<TSource, bool>>(rightex, param);
                    source = source.Where(expression);
                }
            }
            catch { }
            return source;
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="source">資料ORM</param>
        /// <param name="keyField">參數key(Name,Nickname.StudentNo)</param>
        /// <param name="type">排序方向0為不排序,1為ASC,2為DESC</param>
        public static IQueryable<TSource> OrderByQueryable<TSource>
            (this IQueryable<TSource> source, string keyField, int type)
        {
            try
            {
                // Direction values other than 0, 1 and 2 match no case in the switch below, so the
                // source also comes back unsorted.
                if (type == 0) return source;//不排序
                var param = Expression.Parameter(typeof(TSource), "c");
                // keyField is a dotted path from the element, e.g. "Nickname.StudentNo" builds c
                // => c.Nickname.StudentNo; an unknown name or a null keyField throws inside the
                // try and the source is returned unsorted.
                string[] keyArray = keyField.Split('.');
                var memberExpression = Expression.Property(param, keyArray[0]);
                for (int index = 1; index < keyArray.Count(); index++)
                {
                    memberExpression = Expression.Property(memberExpression, keyArray[index]);
                }
                // The non-generic Lambda call returns a LambdaExpression whose runtime type is
                // Expression<Func<TSource, TKey>> for the path's own type; holding it as dynamic
                // lets the calls below bind OrderBy with that TKey at run time, so int, string or
                // DateTime keys work without naming the key type.
                dynamic orderExpression = Expression.Lambda(memberExpression, param);
                switch (type)
                {
                    case 1://ASC
                        source = Queryable.OrderBy(source, orderExpression);
                        break;
                    case 2://DESC
                        source = Queryable.OrderByDescending(source, orderExpression);
                        break;
                }
            }
            catch { }
            return source;
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="source">資料ORM</param>
        /// <param name="keyField">參數key(Name,Nickname.StudentNo)</param>
        /// <param name="type">排序方向0為不排序,1為ASC,2為DESC</param>
        public static IEnumerable<TSource> OrderByQueryable<TSource>
            (this IEnumerable<TSource> source, string keyField, int type)
        {
            try
            {
                // Same steps as the queryable overload; the sequence is wrapped with AsQueryable
                // so Queryable.OrderBy can take the built expression, and for an in-memory
                // sequence the sort runs when the result is enumerated.
                if (type == 0) return source;//不排序
                var param = Expression.Parameter(typeof(TSource), "c");
                string[] keyArray = keyField.Split('.');
                var memberExpression = Expression.Property(param, keyArray[0]);
                for (int index = 1; index < keyArray.Count(); index++)
                {
                    memberExpression = Expression.Property(memberExpression, keyArray[index]);
                }
                dynamic orderExpression = Expression.Lambda(memberExpression, param);
                switch (type)
                {
                    case 1://ASC
                        source = Queryable.OrderBy(source.AsQueryable(), orderExpression);
                        break;
                    case 2://DESC
                        source = Queryable.OrderByDescending(source.AsQueryable(), orderExpression);
                        break;
                }
            }
            catch { }
            return source;
        }
    }
}
