/*
 * Defines the lightweight division-tree-version record (identifier, income time, user id and name,
 * file name) and its ENTRY_LIST collection. The collection can start empty, with a capacity, or as
 * a copy of any sequence of records.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace UniversalQuery.Data.Entities
{
    public class CLDIVISION_TREE_VERSIONS_SIMPLE
    {
        /// <summary> ID </summary>
        public long ID { get; set; }

        /// <summary> INCOME </summary>
        public DateTime INCOME { get; set; }

        /// <summary> SYSUSER_ID </summary>
        public long SYSUSER_ID { get; set; }

        /// <summary> FULL_NAME </summary>
        public string FULL_NAME { get; set; }

        /// <summary> FILENAME </summary>
        public string FILENAME { get; set; }
    }

    public class CLDIVISION_TREE_VERSIONS_SIMPLE_LIST : ENTRY_LIST<CLDIVISION_TREE_VERSIONS_SIMPLE>
    {
        public CLDIVISION_TREE_VERSIONS_SIMPLE_LIST()
        {
        }

        public CLDIVISION_TREE_VERSIONS_SIMPLE_LIST(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Copies the sequence's items into a new backing list, so adding to or removing from the
        /// source later does not change this collection.
        /// </summary>
        public CLDIVISION_TREE_VERSIONS_SIMPLE_LIST(IEnumerable<CLDIVISION_TREE_VERSIONS_SIMPLE> enumerable)
            : base(enumerable)
        {
        }
    }
}
