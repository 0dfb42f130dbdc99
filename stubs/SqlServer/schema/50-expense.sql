-- Stand-in for the firm's SQL Server database: the triggers on ExpBatchDetail that the expense entry operations rely
-- on (008 ExpenseRepository), as PostgreSQL trigger functions (conventions: 00-base.sql).
-- * expbatchdetail_insert: a new batch detail records its expense entry: one ExpenseEntry with the detail's values
--   (the client of its matter; creator and owner the user who entered its batch; EntryState and EntryStatus 0) and
--   one ExpenseEntryLink (EntryID, EBDID) joining them.
-- * myalrodor_expensebatchdetail_delete: deleting a batch detail deletes its linked expense entries and their links.
--   The recall disables it by name around its own delete, so the recalled entry stays.

CREATE FUNCTION expbatchdetail_insert() RETURNS trigger LANGUAGE plpgsql AS $$
DECLARE entry integer;
DECLARE creator integer := (SELECT EBEnteredBy FROM ExpenseBatch WHERE EBBatchNbr = NEW.EBDBatch);
BEGIN
    INSERT INTO ExpenseEntry (ClientSysNbr, MatterSysNbr, BudgetPhase, TaskCode, EntryDate, PeriodYear, PeriodNbr,
            ExpenseScheduleCode, ExpenseCode, Summarize, Units, Multiplier, AmountSource, Amount, IncurredBySysNbr,
            Code1, Code2, Code3, BillNote, Narrative, CreatorSysNbr, OwnerSysNbr, LastModifiedUserSysNbr,
            EntryState, EntryStatus, CreationDate, CreationTime, LastModifiedDate, LastModifiedTime)
        SELECT (SELECT MatCliNbr FROM Matter WHERE MatSysNbr = NEW.EBDMatter), NEW.EBDMatter, NEW.EBDBudgPhase,
            NEW.EBDBudgTaskCd, NEW.EBDDate, NEW.EBDPrdYear, NEW.EBDPrdNbr, NEW.EBDExpSched, NEW.EBDExpCd,
            NEW.EBDSummarize, NEW.EBDUnits, NEW.EBDMult, NEW.EBDAmountSource, NEW.EBDAmount, NEW.EBDAuthBy,
            NEW.EBDCode1, NEW.EBDCode2, NEW.EBDCode3, NEW.EBDBillNote, NEW.EBDNarrative, creator, creator, creator,
            0, 0, current_date, localtimestamp, current_date, localtimestamp
        RETURNING EntryID INTO entry;
    INSERT INTO ExpenseEntryLink (EntryID, EBDID) VALUES (entry, NEW.EBDID);
    RETURN NULL;
END $$;

CREATE TRIGGER expbatchdetail_insert AFTER INSERT ON ExpBatchDetail
    FOR EACH ROW EXECUTE FUNCTION expbatchdetail_insert();

CREATE FUNCTION myalrodor_expensebatchdetail_delete() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM ExpenseEntry WHERE EntryID IN (SELECT EntryID FROM ExpenseEntryLink WHERE EBDID = OLD.EBDID);
    DELETE FROM ExpenseEntryLink WHERE EBDID = OLD.EBDID;
    RETURN NULL;
END $$;

CREATE TRIGGER myalrodor_expensebatchdetail_delete AFTER DELETE ON ExpBatchDetail
    FOR EACH ROW EXECUTE FUNCTION myalrodor_expensebatchdetail_delete();
