/*
 * Collects validation messages in a list that wraps a private List<MsgItem> and exposes it through
 * IList<MsgItem>. The section-based Add overload numbers each message from a counter shared by all
 * lists and stores the section's description text. Sort groups messages by that text while keeping
 * the order of addition within each group. For output, GetXDoc serializes the list into an
 * XmlDocument, and GetHtml runs that document through an embedded XSLT stylesheet, passing a title
 * and a file name as parameters.
 */
namespace UniversalQuery.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using UniversalQuery.Framework;
    using System.Xml.Xsl;
    using System.IO;

    /// <summary>
    /// Ошибки валидации хранятся в списке с наследованием от IList
    /// Можно сериализовать в XML и разбирать в таблицу HTML с помощью XSLT
    /// </summary>
    [Serializable]
    [XmlRoot("Errors")]
    public class MsgList : IList<MsgItem>
    {
        /// <summary>
        /// Список ошибок
        /// </summary>
        private readonly List<MsgItem> _list;

        /// <summary>
        /// Создание списка
        /// </summary>
        /// <param name="collection">Инициализирующая коллекция</param>
        public MsgList(IEnumerable<MsgItem> collection = null)
        {
            // The elements go into a new list, so later changes to the passed collection do not
            // show up here; null gives an empty list.
            this._list = collection == null ? new List<MsgItem>() : new List<MsgItem>(collection);
        }

        public override string ToString()
        {
            // Only the message texts are joined, one per line; level and section are left out.
            return string.Join(Environment.NewLine, this._list.Select(item => item.Text).ToArray());
        }

        #region IList<MsgItem> Members

        public IEnumerator<MsgItem> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Add(MsgItem item)
        {
            this._list.Add(item);
        }

        public void Clear()
        {
            this._list.Clear();
        }

        public bool Contains(MsgItem item)
        {
            return this._list.Contains(item);
        }

        public void CopyTo(MsgItem[] array, int arrayIndex)
        {
            this._list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this._list.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(MsgItem item)
        {
            return this._list.Remove(item);
        }

        public int IndexOf(MsgItem item)
        {
            return this._list.IndexOf(item);
        }

        public void Insert(int index, MsgItem item)
        {
            this._list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this._list.RemoveAt(index);
        }

        public MsgItem this[int index]
        {
            get
            {
                return this._list[index];
            }
            set
            {
                this._list[index] = value;
            }
        }
        #endregion

        /// <summary>
        /// Static, so one sequence is shared by every MsgList in the process: a second list
        /// continues the numbering where the first stopped instead of starting again at 1.
        /// </summary>
        private static long m_no = 1;

        /// <summary>
        /// Only this overload sets No; items added through Add(MsgItem) keep the number they
        /// already carry, which is 0 if none was set.
        /// </summary>
        public void Add(SectionEnum section, string text, MsgType level = MsgType.Info)
        {
            this.Add(new MsgItem()
            {
                No = m_no++,
                Level = level,
                Section = EnumHelper.Description<SectionEnum>(section),
                Text = text
            });

        }

        /// <summary>
        /// Сортировка списка по секциям
        /// </summary>
        /// <returns></returns>
        public MsgList Sort()
        {
            // Returns a new list and leaves this one unchanged. Sections compare as strings, so
            // "10. Сведения об иждивенцах" comes before "2. Выбор ..."; ThenBy(No) keeps messages
            // of one section in the order they were added.
            return new MsgList(this._list.OrderBy(p => p.Section).ThenBy(p => p.No));
        }

        /// <summary>
        /// Возвращает в виде XML-документа
        /// </summary>
        /// <returns></returns>
        public XmlDocument GetXDoc()
        {
            var serializer = new XmlSerializer(typeof(MsgList));

            XmlDocument xdoc = new XmlDocument();
            // The serializer writes straight into the empty document; the writer is disposed
            // before the document is returned so that its content is complete.
            using (var writer = xdoc.CreateNavigator().AppendChild())
            {
                // No is marked XmlIgnore and is not written; level and section become attributes
                // and the text becomes the element content.
                serializer.Serialize(writer, this);
            }

            return xdoc;
        }

        /// <summary>
        /// Возвращает в виде HTML-таблицы
        /// </summary>
        /// <param name="title"></param>
        /// <param name="requestModelFileName"></param>
        /// <returns></returns>
        public string GetHtml(string title, string requestModelFileName)
        {
            XmlDocument xdoc = this.GetXDoc();
            var args = new XsltArgumentList();
            // Both parameters are passed with an empty namespace, so the stylesheet refers to them
            // as fileName and title without a prefix.
            args.AddParam("fileName", "", requestModelFileName);
            args.AddParam("title", "", title);

            XslCompiledTransform xslt = new XslCompiledTransform();
            using (var stylesheet = ResourceLoader.GetLoader<MsgList>().LoadAsStream(@"UniversalQuery.Validation.Resources.Errors.xslt"))
            using (var stylesheetReader = XmlReader.Create(stylesheet))
            {
                xslt.Load(stylesheetReader);
            }

            using (XmlNodeReader xr = new XmlNodeReader(xdoc))
            using (StringWriter sw = new StringWriter())
            {
                xslt.Transform(xr, args, sw);
                return sw.ToString();
            }
        }
    }
}
