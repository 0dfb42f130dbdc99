-- Stand-in for the firm's SQL Server database: the triggers on TimeBatchDetail that the time entry operations rely
-- on (008 BillingRepository), as PostgreSQL trigger functions (conventions: 00-base.sql).
-- * timebatchdetail_insert: a new batch detail records its time entry: one TimeEntry with the detail's values
--   (the client of its matter; EntryState and EntryStatus 0) and one TimeEntryLink (EntryID, TBDID) joining them.
-- * myalrodor_timebatchdetail_delete: deleting a batch detail deletes its linked time entries and their links.
--   The recall disables it by name around its own delete, so the recalled entry stays.

CREATE FUNCTION timebatchdetail_insert() RETURNS trigger LANGUAGE plpgsql AS $$
DECLARE entry integer;
BEGIN
    INSERT INTO TimeEntry (ClientSysNbr, MatterSysNbr, BudgetPhase, EntryDate, StartTime, PeriodYear, PeriodNumber,
            TimekeeperSysNbr, FeeScheduleCode, TaskCode, ActivityCode, BillableFlag, ActualHoursWork, HoursSource,
            HoursToBill, RateSource, Rate, AmountSource, Amount, Code1, Code2, Code3, BillNote, Narrative,
            CreatorSysNbr, OwnerSysNbr, EntryState, EntryStatus, CreationDate)
        SELECT (SELECT MatCliNbr FROM Matter WHERE MatSysNbr = NEW.TBDMatter), NEW.TBDMatter, NEW.TBDBudgPhase,
            NEW.TBDDate, NEW.TBDDate, NEW.TBDPrdYear, NEW.TBDPrdNbr, NEW.TBDTkpr, NEW.TBDFeeSched, NEW.TBDTaskCd,
            NEW.TBDActivityCd, NEW.TBDBillableFlg, NEW.TBDActualHrsWrk, NEW.TBDHoursSource, NEW.TBDHoursToBill,
            NEW.TBDRateSource, NEW.TBDRate, NEW.TBDAmountSource, NEW.TBDAmount, NEW.TBDCode1, NEW.TBDCode2,
            NEW.TBDCode3, NEW.TBDBillNote, NEW.TBDNarrative, NEW.TBDTkpr, NEW.TBDTkpr, 0, 0, localtimestamp
        RETURNING EntryID INTO entry;
    INSERT INTO TimeEntryLink (EntryID, TBDID) VALUES (entry, NEW.TBDID);
    RETURN NULL;
END $$;

CREATE TRIGGER timebatchdetail_insert AFTER INSERT ON TimeBatchDetail
    FOR EACH ROW EXECUTE FUNCTION timebatchdetail_insert();

CREATE FUNCTION myalrodor_timebatchdetail_delete() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM TimeEntry WHERE EntryID IN (SELECT EntryID FROM TimeEntryLink WHERE TBDID = OLD.TBDID);
    DELETE FROM TimeEntryLink WHERE TBDID = OLD.TBDID;
    RETURN NULL;
END $$;

CREATE TRIGGER myalrodor_timebatchdetail_delete AFTER DELETE ON TimeBatchDetail
    FOR EACH ROW EXECUTE FUNCTION myalrodor_timebatchdetail_delete();
