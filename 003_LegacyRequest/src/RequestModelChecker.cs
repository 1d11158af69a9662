/*
 * Validates fields of a request model and collects readable error messages for those that are
 * missing or malformed. A derived checker builds it with a shared MsgList, picks a section with
 * Enter, stores the model with ValidEnter and points at a member with RouteEnter. Its checks then
 * return a bool and, unless messages are suppressed, add a message to the list under the current
 * section. Each message is labelled from PropertyNameAttribute values found along the routed
 * member chain. Lookup helpers match a text value against named or coded collections, and
 * IsValidEnd asks an IDataErrorInfo owner for the member's own errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Legacy.Request.Domain;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Domain.Framework;
using Legacy.Request.Domain.Model;
using UniversalQuery.LocalData.Entities;
using UniversalQuery.LocalData.Entities.Address;
using UniversalQuery.Validation;

namespace Legacy.Request
{
    /// <summary>
    /// Holds the current section, model and routed member expressions as mutable state, so checks
    /// must run one member at a time in the order routed.
    /// </summary>
    internal abstract class RequestModelChecker
    {
        
        #region private fields

        /// <summary>
        /// When true, checks still return false on bad input but add no message; it starts false,
        /// so messages are recorded by default.
        /// </summary>
        private bool _withoutError;
        /// <summary>
        /// Shared sink for messages, supplied by the constructor and never replaced.
        /// </summary>
        private readonly MsgList _list;
        /// <summary>
        /// Model set by ValidEnter; IsValidEnd reads nested values from it by property path.
        /// </summary>
        private object _obj;
        /// <summary>
        /// Section that most messages are filed under; set by Enter.
        /// </summary>
        private SectionEnum _section;
        /// <summary>
        /// Body of the last routed name lambda; GetName builds message labels from it.
        /// </summary>
        private Expression _expressionName;
        /// <summary>
        /// Leaf member name of the routed name lambda, used as the IDataErrorInfo column key and as
        /// the type slot in the enum message.
        /// </summary>
        private string _propertyNameMember;
        /// <summary>
        /// Optional routed code expression; GetCode labels from it and yields ".UNKNOW" when it is
        /// null.
        /// </summary>
        private Expression _expressionCode;
        private string _propertyCodeMember;

        #endregion

        #region protected messages

        /// <summary>
        /// Message templates for string.Format: {0} is always the label from GetName or GetCode,
        /// and the other slots hold the value and what was expected.
        /// </summary>
        protected static readonly string RequestDoesNotContainRequiredParameter =
            "Запрос не содержит обязательного параметра: '{0}'";

        protected static readonly string ErrorInCompletingParameterExpectedToReceive =
            "Ошибка в заполнении обязательного параметра: '{0}'. Значение '{1}', ожидалось получить: '{2}'";

        protected static readonly string ErrorInCompletingParameterExpectedToFormat =
            "Ошибка в заполнении обязательного параметра: '{0}'. Значение '{1}' ожидалось получить в виде: '{2}'";

        protected static readonly string ErrorInCompletingParameterExpectedToBetween =
            "Ошибка в заполнении обязательного параметра: '{0}'. Значение '{1}' должно быть между [{2} .. {3}]";

        protected static readonly string ErrorInCompletingParameterExpectedToList =
            "Ошибка в заполнении обязательного параметра: '{0}'. Значение '{1}' должно быть из {2}";

        protected static readonly string ErrorInGetParameterExpected =
            "Ошибка в получении параметра: '{0}'. {1}";

        protected static readonly string ErrorInCompletingParameterExpected =
            "Ошибка в заполнении параметра: '{0}'. {1}";

        protected static readonly string InvalidParameterValue_IsNotDefinedInType =
            "Недопустимое значение параметра: {0}. Значение {2} не определено в типе: {1}";

        protected static readonly string NotFinishedEnteringTheRequiredParameter =
            "Не закончен ввод обязательного параметра: '{0}'";

        protected static readonly string MustContain =
            "'{0}' обязательно должны содержать '{1}'";

        protected static readonly string MustContainScannedImage =
            "'{0}'. Документ: '{1}' должен содержать хотябы один отсканированный образ";

        #endregion

        #region protected void

        /// <summary>
        /// Turns message recording off; checks keep returning their results.
        /// </summary>
        protected void SetWithoutError()
        {
            _withoutError = true;
        }

        /// <summary>
        /// Turns message recording back on.
        /// </summary>
        protected void SetWithError()
        {
            _withoutError = false;
        }

        #endregion

        #region protected bool

        /// <summary> Try and Get bool </summary>.
        protected bool TryGetTrue(int value, int trueValue, int falseValue, out bool data)
        {
            // data stays false on every failing path, so callers see false when the result is
            // false.
            data = false;
            // Any value other than the two given codes is rejected. With trueValue 1 and
            // falseValue 0, a value of 2 yields the message expecting "1|0".
            if (value != trueValue && value != falseValue)
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToReceive, name, value, trueValue + "|" + falseValue);
                    _list.Add(_section, message);
                }

                return false;
            }

            if (value == trueValue)
            { data = true; }

            return true;
        }

        /// <summary> Try and Get bool </summary>.
        protected bool TryGetTrue(string value, string trueValue, string falseValue, out bool data)
        {
            // A null or empty value is reported as a missing parameter before the code match is
            // tried.
            data = false;
            if (!IsValid(value)) { return false; }

            // Both codes are compared case-insensitively under the invariant culture, so "YES"
            // matches a trueValue of "yes".
            if (!trueValue.Equals(value, StringComparison.InvariantCultureIgnoreCase) &&
                !falseValue.Equals(value, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToReceive, name, value, trueValue + "|" + falseValue);
                    _list.Add(_section, message);
                }

                return false;
            }

            if (trueValue.Equals(value, StringComparison.InvariantCultureIgnoreCase))
            { data = true; }

            return true;
        }

        #endregion

        #region protected proof

        /// <summary>
        /// Only null fails here. Messages from this and the other IsValid overloads use the "does
        /// not contain required parameter" template.
        /// </summary>
        protected bool IsValid(object value)
        {
            if (value == null)
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(RequestDoesNotContainRequiredParameter, name);
                    _list.Add(_section, message);
                }


                return false;
            }
         
            return true;
        }

        /// <summary>
        /// Both null and "" count as missing.
        /// </summary>
        protected bool IsValid(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(RequestDoesNotContainRequiredParameter, name);
                    _list.Add(_section, message);
                }


                return false;
            }

            return true;
        }

        protected bool IsValid(string value, Func<bool> notEquals)
        {
            // The predicate runs only when the value is empty, so the value is required only while
            // notEquals returns true.
            if (string.IsNullOrEmpty(value) && notEquals())
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(RequestDoesNotContainRequiredParameter, name);
                    _list.Add(_section, message);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts "" and rejects only null, for parameters that may be blank but must be present.
        /// </summary>
        protected bool IsValidIfEmpty(string value)
        {
            if (value == null)
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(RequestDoesNotContainRequiredParameter, name);
                    _list.Add(_section, message);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when no member along the routed chain has an IDataErrorInfo type, true when
        /// that owner reports no error for the member, and false otherwise.
        /// </summary>
        protected bool? IsValidEnd()
        {
            // Starts at the routed member itself and walks outward toward the lambda parameter,
            // stopping at the first expression whose static type implements IDataErrorInfo.
            var expression = CastToMemberExpression(_expressionName);
            while (expression != null)
            {
                var baseType = expression.Type;
                if (typeof(IDataErrorInfo).IsAssignableFrom(baseType))
                {

                    // path...
                    var path = PropertyExtention.GetPropertyPath(expression);

                    // Find
                    var errorInfo = PropertyExtention.GetPropertyValue(_obj, path) as IDataErrorInfo;
                    // The property path resolved against _obj gave null or a value that does not
                    // implement IDataErrorInfo, which is reported with an empty detail.
                    if (errorInfo == null)
                    {
                        if (!_withoutError)
                        {
                            var name = GetName();
                            var message = string.Format(ErrorInGetParameterExpected, name, string.Empty);
                            _list.Add(_section, message);
                        }
                        return false;
                    }

                    // The leaf member name is used as the key even when the IDataErrorInfo owner
                    // is several levels above it.
                    var errors = errorInfo[_propertyNameMember];
                    if (string.IsNullOrEmpty(errors))
                    {
                        return true;
                    }
                    if (!_withoutError)
                    {
                        var name = GetName();
                        var message = string.Format(ErrorInCompletingParameterExpected, name, errors);
                        _list.Add(_section, message);
                    }
                    return false;
                }
                // Moves to the owner expression; the loop ends at the lambda parameter, which is
                // not a member expression.
                expression = CastToMemberExpression(expression.Expression);
            }

            return null;
        }

        /// <summary>
        /// Unwraps a UnaryExpression, such as the boxing Convert that Func&lt;T, object&gt; adds
        /// around value-type members, and returns null for anything that is not a member access.
        /// </summary>
        private static MemberExpression CastToMemberExpression(Expression expression)
        {
            var unaryExpression = expression as UnaryExpression;
            var memberExpression = expression as MemberExpression;
            if (unaryExpression != null)
            { memberExpression = unaryExpression.Operand as MemberExpression;}
            return memberExpression;
        }

        protected bool IsValid(int value, int[] validValues)
        {
            // Exact integer match. The message here goes to SectionEnum.Undefined rather than the
            // current section.
            if (!validValues.Any(valid => valid == value))
            {
                if (!_withoutError)
                {
                    var validValue = String.Join(@"|", validValues);
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToReceive, name, value, validValue);
                    _list.Add(SectionEnum.Undefined, message);
                }

                return false;
            }

            return true;
        }

        protected bool IsValid(string value, string[] validValues)
        {
            // Null or empty fails first with the missing-parameter message; otherwise the match is
            // case-insensitive.
            if (!IsValid(value)) { return false; }

            if (!validValues.Any(valid => valid.Equals(value, StringComparison.InvariantCultureIgnoreCase)))
            {
                if (!_withoutError)
                {
                    var validValue = String.Join(@"|", validValues);
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToReceive, name, value, validValue);
                    _list.Add(SectionEnum.Undefined, message);
                }

                return false;
            }

            return true;
        }

        protected bool IsValid(string value, out DateTime date)
        {
            // date is default(DateTime) when the method returns false.
            date = new DateTime();
            if (!IsValid(value)) { return false; }

            var format = Format.DateFormat;
            // Exact parse with Format.DateFormat under the invariant culture, so any other layout
            // or separators are rejected and the expected format is shown in the message.
            if (!DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToFormat, name, value, format);
                    _list.Add(_section, message);
                }
                return false;
            }

            return true;
        }

        #endregion

        #region protected try

        /// <summary>
        /// Two stages: the value must be in validValues, then an item with that Name must exist in
        /// the collection. Both failures produce the same message listing the allowed values.
        /// </summary>
        protected bool TryGetForSelected<T>(string value, string[] validValues, ObservableCollection<T> collection, out T selected) where T : class, INamed
        {
            selected = null;

            if (!IsValid(value)) { return false; }

            if (!validValues.Any(valid => valid.Equals(value, StringComparison.InvariantCultureIgnoreCase)))
            {
                if (!_withoutError)
                {
                    var validValue = String.Join(@"|", validValues);
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToReceive, name, value, validValue);
                    _list.Add(_section, message);
                }
                return false;
            }

            selected = collection.FirstOrDefault(p => p.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));
            if (selected == null)
            {
                if (!_withoutError)
                {
                    var validValue = String.Join(@"|", validValues);
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToReceive, name, value, validValue);
                    _list.Add(_section, message);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches on Code case-insensitively. handbook is inserted into the "must be from" message
        /// as the source the value should have come from.
        /// </summary>
        protected bool TryGetForSelectedByCode<T>(string code, ObservableCollection<T> collection, out T selected, string handbook = "справочника КЛАДР") where T : class, ICoded
        {
            selected = null;
            
            if (!IsValid(code)) { return false; }

            selected = collection.FirstOrDefault(p => p.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase));
            if (selected == null)
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToList, name, code, handbook);
                    _list.Add(_section, message);
                }
                return false;
            }

            return true;
        }

        protected delegate TResult GetForSelectedCallback<out TResult>(string name);
        /// <summary>
        /// Looks up by Name first and calls the optional callback only when no item matched; a null
        /// from the callback is still reported as an error.
        /// </summary>
        protected bool TryGetForSelected<T>(string name, ObservableCollection<T> collection, out T selected, string handbook = "справочника КЛАДР", GetForSelectedCallback<T> callback = null) where T : class, INamed
        {
            selected = null;
            if (!IsValid(name)) { return false; }

            selected = collection.FirstOrDefault(p => p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (selected == null && callback != null)
            {
                selected = callback(name);
            }
            if (selected == null)
            {
                if (!_withoutError)
                {
                    var label = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToList, label, name, handbook);
                    _list.Add(_section, message);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Prefers a lookup by code and falls back to the name when the code is missing or matches
        /// nothing.
        /// </summary>
        protected bool TryGetForSelected<T>(string name, string code, ObservableCollection<T> collection, out T selected, string handbook = "справочника КЛАДР") where T : class, IKLADREntity
        {
            selected = null;

            if (!IsValid(name)) { return false; }

            // A missing code is reported under the code's own label but does not stop the lookup;
            // the name can still select the item.
            if (string.IsNullOrEmpty(code))
            {
                if (!_withoutError)
                {
                    var label = GetCode();
                    var message = string.Format(RequestDoesNotContainRequiredParameter, label);
                    _list.Add(_section, message);
                }
            }

            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(code)) { return false; }

            if (!string.IsNullOrEmpty(code))
            {
                selected = collection.FirstOrDefault(p => p.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase));
            }

            if (selected == null && !string.IsNullOrEmpty(name))
            {
                selected = collection.FirstOrDefault(p => p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            }

            if (selected == null)
            {
                if (!_withoutError)
                {
                    var label = GetName();
                    var message = string.Format(ErrorInCompletingParameterExpectedToList, label, name, handbook);
                    _list.Add(_section, message);
                }

                return false;
            }

            return true;
        }

       
        /// <summary>
        /// T must be an enum; any other struct throws ArgumentException at run time.
        /// </summary>
        protected bool TryGetForSelected<T>(int value, out T selected) where T : struct, IConvertible
        {
            
            selected = default(T);
            if (!typeof(T).IsEnum)
            { throw new ArgumentException("T must be an enumerated type"); }

            // A number that no member (or, for flags, no set of members) names prints as digits.
            if (!Enum.TryParse(value.ToString(CultureInfo.InvariantCulture), true, out selected)
                || int.TryParse(selected.ToString(), out _))
            {
                // Enum.TryParse accepts any numeric string, so undefined values are caught by the
                // digit check. For an enum {A = 1, B = 2}, the value 3 parses and prints "3", so
                // it fails, while 1 prints "A" and passes.
                if (!_withoutError)
                {
                    var name = GetName();
                    // The type slot of the template receives the routed member name, not the enum
                    // type's name.
                    var message = string.Format(InvalidParameterValue_IsNotDefinedInType, name, _propertyNameMember, value);
                    _list.Add(_section, message);
                }
                return false;
            }

            return true;
        }

        #endregion

        #region protected proof

        /// <summary> section is complete </summary>.
        protected bool IsComplete(IHasComplete entity)
        {
            // Relies on the entity's own IsComplete flag; nothing is checked field by field here.
            if (!entity.IsComplete)
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(NotFinishedEnteringTheRequiredParameter, name);
                    _list.Add(_section, message);
                }
                return false;
            }
            return true;
        }

        /// <summary> Контейнер содержит образы обязательных документов </summary>.
        protected bool ContainsDocumentImage(IEnumerable<RequiredDocument> collection)
        {
            // Every item passed in is reported as a missing required document, so the caller
            // passes only the ones still lacking. An empty sequence returns true.
            var result = true;
            foreach (var item in collection)
            {
                result = false;
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(MustContain, name, item.Name);
                    _list.Add(_section, message);
                }
            }
            return result;
        }

        /// <summary> Документ содержит отсканированные образы </summary>.
        protected bool ContainsImageInDocument(DocumentImages document)
        {
            // A document passes if it has either a single Image or at least one item in
            // ImageCollection.
            if (document.Image == null && document.ImageCollection.Count < 1)
            {
                if (!_withoutError)
                {
                    var name = GetName();
                    var message = string.Format(MustContainScannedImage, name, document.Name);
                    _list.Add(_section, message);
                }
                return false;
            }
            return true;
        }

        #endregion

        #region protected

        /// <summary>
        /// Stores the model that IsValidEnd reads from; call it before IsValidEnd.
        /// </summary>
        protected void ValidEnter<T>(T model)
        {
            _obj = model;
        }

        [Obsolete("Use: StaticReflection<TimePeriod>.GetMemberName(...)")]
        protected void RouteEnter<T>(Expression<Func<T, object>> expressionName, Expression<Func<T, object>> expressionCode = null)
        {
            // The full body is kept so GetName can later walk the whole member chain for labels.
            _expressionName = expressionName.Body;
            _propertyNameMember = RouteEnterInternal(expressionName);

            // Code routing is cleared on every call, so a code expression from an earlier member
            // never labels a later one.
            _expressionCode = null;
            _propertyCodeMember = null;
            if (expressionCode != null)
            {
                _expressionCode = expressionCode.Body;
                _propertyCodeMember = RouteEnterInternal(expressionCode);
            }
        }

        [Obsolete("Use: StaticReflection<TimePeriod>.GetMemberName(...)")]
        private static string RouteEnterInternal<T>(Expression<Func<T, object>> expression)
        {
            // Accepts x => x.Member, including the boxed form, x => x itself (gives the parameter
            // type name) or a constant (gives its ToString). Any other body throws
            // ArgumentOutOfRangeException.
            var unary = expression.Body as UnaryExpression;
            var parameter = expression.Body as ParameterExpression;
            var constant = expression.Body as ConstantExpression;
            var memberExpression = expression.Body as MemberExpression;
            if (unary != null)
            {
                memberExpression = unary.Operand as MemberExpression;
            }
            if (parameter != null)
            {
                return parameter.Type.Name;
            }

            if (constant != null)
            {
                return constant.Value.ToString();
            }

            if (memberExpression != null)
            {
                return memberExpression.Member.Name;
            }

            throw new ArgumentOutOfRangeException("expression");
        }

        private string GetName()
        {
            return GetNameInternal(_expressionName);
        }

        private string GetCode()
        {
            return GetNameInternal(_expressionCode);
        }

        /// <summary>
        /// Walks from the leaf member outward. The first PropertyNameAttribute found becomes the
        /// label, and each further attribute with Append set is prefixed with a colon. For x =&gt;
        /// x.Address.City with City named "City" and Address named "Address" with Append set, the
        /// result is "Address:City".
        /// </summary>
        private static string GetNameInternal(Expression expression)
        {
            var name = new StringBuilder();

            // level counts members visited, starting at 0 for the leaf.
            var level = -1;

            var memberExpression = CastToMemberExpression(expression);
            while (memberExpression != null)
            {
                // PropertyNameAttribute
                var customAttribute = Attribute.GetCustomAttribute(memberExpression.Member, typeof(PropertyNameAttribute));

                level++;

                memberExpression = CastToMemberExpression(memberExpression.Expression);

                if (customAttribute == null)
                {
                    // A member without the attribute ends the walk once it is the third or later
                    // member, even if a label was already found. The leaf and its direct owner may
                    // lack the attribute without stopping it.
                    if (level >= 2)
                    {
                        break;
                    }
                }
                else if (name.Length == 0)
                {
                    name.Append(((PropertyNameAttribute)customAttribute).Name);
                }
                else
                {
                    // An owner attribute without Append ends the walk, so the label keeps only the
                    // names gathered so far.
                    if (!((PropertyNameAttribute)customAttribute).Append)
                    {
                        break;
                    }
                    name.Insert(0, ((PropertyNameAttribute)customAttribute).Name + ":");
                }
            }

            if (name.Length != 0)
            {
                return name.ToString();
            }
            // Fallback label when no attribute was found, including when no expression was routed.
            return ".UNKNOW";
        }

        /// <summary>
        /// The list is shared with the caller, which reads the collected messages after the checks
        /// run.
        /// </summary>
        protected RequestModelChecker(MsgList list)
        {
            _list = list;
        }

        /// <summary>
        /// Every later message, except those from the int and string whitelist overloads of
        /// IsValid, is filed under this section until Enter is called again.
        /// </summary>
        protected void Enter(SectionEnum section)
        {
            _section = section;
        }

        #endregion
    }
}
