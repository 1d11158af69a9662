/*
 * Extends the simple division-tree-version record with an XML SYSUSER document and raw FILEBODY
 * bytes. It also wraps such records in an ENTRY_LIST collection, which starts either empty or with
 * a given capacity.
 */
using System.Xml;


namespace UniversalQuery.Data.Entities
{
    public class CLDIVISION_TREE_VERSIONS : CLDIVISION_TREE_VERSIONS_SIMPLE
    {
        /// <summary> SYSUSER </summary>
        public XmlDocument SYSUSER { get; set; }

        /// <summary> FILEBODY </summary>
        public byte[] FILEBODY { get; set; }
    }

    public class CLDIVISION_TREE_VERSIONS_LIST : ENTRY_LIST<CLDIVISION_TREE_VERSIONS>
    {
        public CLDIVISION_TREE_VERSIONS_LIST()
        {
        }

        public CLDIVISION_TREE_VERSIONS_LIST(int capacity)
            : base(capacity)
        {
        }
    }
}
