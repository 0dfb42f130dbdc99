/*
 * Holds one node of a folder tree, with DTParentID pointing at the DTDocID of its parent, which is
 * how CommonRepository nests folders under a class root. The constructor starts DocumentTree1 as
 * an empty set, so it is not null on a new object.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    using System.Collections.Generic;
    
    public class DocumentTree
    {
        public DocumentTree()
        {
            this.DocumentTree1 = new HashSet<DocumentTree>();
        }
    
        public int DTDocID { get; set; }
        public string DTSystemCreated { get; set; }
        public short DTDocClass { get; set; }
        public string DTDocType { get; set; }
        public int DTParentID { get; set; }
        public string DTTitle { get; set; }
        public Nullable<int> DTKeyL { get; set; }
        public string DTKeyT { get; set; }
        public byte[] DTTimeStamp { get; set; }
    
        public virtual ICollection<DocumentTree> DocumentTree1 { get; set; }
        public virtual DocumentTree DocumentTree2 { get; set; }
    }
}
