/*
 * Looks up and creates rows through a context passed into every method: folder nodes in
 * DocumentTrees, most-recent list entries and system parameters. The class keeps no state of its
 * own. GetDocumentTreeFolder finds the class root through GetDocumentParentIDByDocClass and the
 * first-level folder through GetDocumentParentID, then finds the second-level folder itself. Any
 * missing level gets an ID from GetDocumentTreeMaxNbr and is saved through AddDocumentTree. Add
 * and update methods call SaveChanges themselves, and lookups catch any exception and return 0 or
 * false.
 */
using ZalsaRen.PM.DJango.Common;
using System;
using System.Linq;
using static ZalsaRen.PM.DJango.Common.Constants;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class CommonRepository
    {
        public CommonRepository()
        {
        }

        /// <summary>
        /// Returns the highest DTDocID plus one as the next node ID. For IDs 5 and 12 it returns
        /// 13, and an empty table gives DefaultIfEmpty(0), so it returns 1. Any exception gives 0.
        /// The number is only read, so a node must be saved before the next call can return a
        /// different value.
        /// </summary>
        public int GetDocumentTreeMaxNbr(AlrodorEntities context)
        {
            int dtMax; int dtMax2;
            try
            {
                dtMax = (int)context.DocumentTrees.Select(x => x.DTDocID).DefaultIfEmpty(0).Max();
                dtMax2 = dtMax + 1;
            }
            catch
            {
                dtMax2 = 0;
            }

            return dtMax2;
        }

        /// <summary>
        /// Returns the DTDocID of the folder to file under. With TransactionFolders.None that is
        /// the class root. Otherwise it walks root, then first-level folder, then second-level
        /// folder, creating each missing level with DTSystemCreated "Y" and DTDocType "F". It
        /// returns 0 when tkprName is null or empty, or when any step throws.
        /// </summary>
        public int GetDocumentTreeFolder(AlrodorEntities context, string folderName, string tkprName, DocumentTreeDocClass docClass, MiscOptions.TransactionFolders transactionFolder)
        {
            int dtMax; int dtKey; int dtKeyL3; int dtKeyL3Max;
            try
            {
                switch (transactionFolder)
                {
                    case MiscOptions.TransactionFolders.None:
                        dtKey = this.GetDocumentParentIDByDocClass(context, docClass);
                        break;
                    default:
                        if (!string.IsNullOrEmpty(tkprName))
                        {
                            // The two names swap levels by mode. With folderName "P3" and tkprName
                            // "T1", ByAccountingPeriodUserID gives root > P3 > T1, and any other
                            // mode except None gives root > T1 > P3.
                            string dtTitle1 = transactionFolder == MiscOptions.TransactionFolders.ByAccountingPeriodUserID ? folderName : tkprName;

                            dtKey = this.GetDocumentParentID(context, dtTitle1, docClass, out int defaultParentID);

                            if (dtKey == 0)
                            {
                                // AddDocumentTree saves at once, so this node counts in the next
                                // GetDocumentTreeMaxNbr call below and the second-level node gets
                                // a higher ID.
                                dtKey = this.GetDocumentTreeMaxNbr(context);
                                DocumentTree doctree1 = new DocumentTree { DTDocID = dtKey, DTSystemCreated = "Y", DTDocClass = (short)docClass, DTDocType = "F", DTKeyL = null, DTKeyT = null, DTParentID = defaultParentID, DTTitle = dtTitle1 };
                                this.AddDocumentTree(context, doctree1);
                            }

                            //get folderName subfolder under tkrp
                            var dtSearch2Title = transactionFolder == MiscOptions.TransactionFolders.ByAccountingPeriodUserID ? tkprName : folderName;
                            // Searches only directly under dtKey and in the same class. If several
                            // nodes share the title, the highest DTDocID wins, and 0 means none
                            // exists.
                            dtKeyL3Max = context.DocumentTrees.Where(x => x.DTTitle == dtSearch2Title && x.DTParentID == dtKey && x.DTDocClass == (int)docClass).Select(x => x.DTDocID).DefaultIfEmpty(0).Max();

                            if (dtKeyL3Max == 0)
                            {
                                dtKeyL3Max = this.GetDocumentTreeMaxNbr(context);
                                DocumentTree doctree3 = new DocumentTree { DTDocID = dtKeyL3Max, DTSystemCreated = "Y", DTDocClass = (short)docClass, DTDocType = "F", DTKeyL = null, DTKeyT = null, DTParentID = dtKey, DTTitle = dtSearch2Title };
                                this.AddDocumentTree(context, doctree3);
                            }

                            dtKeyL3 = dtKeyL3Max;
                        }
                        else
                        {
                            dtKeyL3 = 0;
                        }

                        dtKey = dtKeyL3;
                        break;
                }

                dtMax = dtKey;
            }
            catch
            {
                dtMax = 0;
            }

            return dtMax;
        }

        /// <summary>
        /// Adds cmr when Id is 0. For any other Id the record is not added and only its Timestamp
        /// is cleared before the save. Returns cmr.Id read after SaveChanges, or 0 when nothing was
        /// written.
        /// </summary>
        public int AddClientMostRecents(AlrodorEntities context, ClientMostRecent cmr)
        {
            if (cmr.Id == 0)
            {
                context.ClientMostRecents.Add(cmr);
            }
            else
            {
                cmr.Timestamp = null;
            }

            int saveClientMostRecentsRecord = context.SaveChanges();

            return (saveClientMostRecentsRecord > 0) ? cmr.Id : saveClientMostRecentsRecord;
        }

        /// <summary>
        /// Same add-or-save steps and return value as AddClientMostRecents, for matter entries.
        /// </summary>
        public int AddMatterMostRecents(AlrodorEntities context, MatterMostRecent mmr)
        {
            if (mmr.Id == 0)
            {
                context.MatterMostRecents.Add(mmr);
            }
            else
            {
                mmr.Timestamp = null;
            }

            int saveMatterMostRecentsRecord = context.SaveChanges();
            return (saveMatterMostRecentsRecord > 0) ? mmr.Id : saveMatterMostRecentsRecord;
        }

        /// <summary>
        /// Same add-or-save steps and return value as AddClientMostRecents, for task code entries.
        /// </summary>
        public int AddTaskCodeMostRecents(AlrodorEntities context, TaskCodeMostRecent tcmr)
        {
            if (tcmr.Id == 0)
            {
                context.TaskCodeMostRecents.Add(tcmr);
            }
            else
            {
                tcmr.Timestamp = null;
            }

            int saveTaskMostRecentsRecord = context.SaveChanges();

            return (saveTaskMostRecentsRecord > 0) ? tcmr.Id : saveTaskMostRecentsRecord;
        }

        /// <summary>
        /// Adds and saves dt at once. The caller sets DTDocID beforehand, as GetDocumentTreeFolder
        /// does with GetDocumentTreeMaxNbr, and that value is returned, or 0 if nothing was
        /// written.
        /// </summary>
        public int? AddDocumentTree(AlrodorEntities context, DocumentTree dt)
        {
            context.DocumentTrees.Add(dt);
            int saveDTRecord = context.SaveChanges();

            return (saveDTRecord > 0) ? dt.DTDocID : saveDTRecord;
        }

        /// <summary>
        /// When no row is named spname, nothing changes, yet it still saves and returns true. Two
        /// or more matching rows make SingleOrDefault throw, and this method does not catch that.
        /// </summary>
        public bool UpdateSysParam(AlrodorEntities context, string spname, int spvalue)
        {
            var sp = context.SysParams.Where(spt => spt.SpName == spname).SingleOrDefault();

            if (sp != null)
            {
                sp.SpNbrValue = spvalue;
            }

            context.SaveChanges();

            return true;
        }

        /// <summary>
        /// Duplicate names resolve to the largest SpNbrValue. No matching row, or any exception,
        /// gives 0.
        /// </summary>
        public int GetSysParam(AlrodorEntities context, string spname)
        {
            int spnbrvalue; int spnbrvalue2;
            try
            {
                spnbrvalue = (int)context.SysParams
                          .Where(x => x.SpName == spname)
                          .Select(xs => xs.SpNbrValue).DefaultIfEmpty(0).Max();
                spnbrvalue2 = spnbrvalue;
            }
            catch
            {
                spnbrvalue2 = 0;
            }

            return spnbrvalue2;
        }
        /// <summary>
        /// Sets dtDocID to the class root before the query, so the caller gets the root even when
        /// the lookup finds nothing. Returns the highest DTDocID titled empIDorFolderName directly
        /// under that root in the same class, or 0 when none matches or anything throws.
        /// </summary>
        public int GetDocumentParentID(AlrodorEntities context, string empIDorFolderName, DocumentTreeDocClass docClass, out int dtDocID)
        {
            int docID = this.GetDocumentParentIDByDocClass(context, docClass);
            dtDocID = docID;

            int dtMax; int dtMax2;
            try
            {
                dtMax = (int)context.DocumentTrees.Where(xt => xt.DTTitle == empIDorFolderName
                           && xt.DTDocClass == (int)docClass
                           && xt.DTParentID == docID).Select(x => x.DTDocID).DefaultIfEmpty().Max();
                dtMax2 = dtMax;
            }
            catch
            {
                dtMax2 = 0;
            }

            return dtMax2;
        }

        /// <summary>
        /// Picks the root by a fixed title: "Time Entries" for TimeBatch and "Expense Entries" for
        /// every other class. Returns the highest matching DTDocID, or 0 when none exists or
        /// anything throws.
        /// </summary>
        public int GetDocumentParentIDByDocClass(AlrodorEntities context, DocumentTreeDocClass docClass)
        {
            int dtMax; int dtMax2;
            try
            {
                string dtTitle = (int)docClass == (int)DocumentTreeDocClass.TimeBatch ? "Time Entries" : "Expense Entries";
                dtMax = (int)context.DocumentTrees.Where(xt => xt.DTDocClass == (int)docClass
                                 && xt.DTTitle == dtTitle).Select(x => x.DTDocID).DefaultIfEmpty().Max();
                dtMax2 = dtMax;
            }
            catch
            {
                dtMax2 = 0;
            }

            return dtMax2;
        }

        /// <summary>
        /// Titles match by substring, so transactionNbr "12" also matches the title "Batch 123".
        /// Any exception gives false.
        /// </summary>
        public bool IsDocumentTreeExist(AlrodorEntities context, DocumentTreeDocClass docClass, int bNbr, string transactionNbr)
        {
            bool exist = false;

            try
            {
                exist = (from xt in context.DocumentTrees
                         where xt.DTDocClass == (int)docClass
                         && xt.DTKeyL == bNbr
                         && xt.DTTitle.Contains(transactionNbr)
                         select xt).Any();
            }
            catch
            {
                return false;
            }

            return exist;
        }
    }
}
