-- Stand-in for the firm's SQL Server database: the firm options the service reads, kept as SysParam rows
-- (SpNbrValue: a number or a flag, 1 = on; SpTxtValue: text). Defaults of a new firm; tests change them.
-- * TransactionOptions: UseTaskCode, UseActivityCode, UseTimeCode1-3, UseExpenseCode1-3, UseIncurredBy,
--   RequireIncurredBy (flags); StandardRateFee, StandardRateExpense (fee and expense schedule codes).
-- * MiscOptions: TransactionFolder (0 none, 1 accounting period then user ID, 2 user ID then accounting period),
--   DisallowTransInLockedPeriods (flag).
-- * Code sizes: ClientCodeSize, MatterCodeSize (size; SpTxtValue N = numeric codes, A = alphanumeric).
-- * SubscriptionType: 0 instance (codes shown as stored), 1 tenant (codes cut to the code sizes).
-- Field access (FieldAccess.BillableTime) and the AlrodorGo.CanUseTime/CanUseExpense permissions are
-- organizational-unit settings and permissions (10-firm.sql tables); a new firm has none.

INSERT INTO SysParam (SpName, SpNbrValue, SpTxtValue) VALUES
    ('UseTaskCode', 1, NULL),
    ('UseActivityCode', 1, NULL),
    ('UseTimeCode1', 0, NULL),
    ('UseTimeCode2', 0, NULL),
    ('UseTimeCode3', 0, NULL),
    ('UseExpenseCode1', 0, NULL),
    ('UseExpenseCode2', 0, NULL),
    ('UseExpenseCode3', 0, NULL),
    ('UseIncurredBy', 0, NULL),
    ('RequireIncurredBy', 0, NULL),
    ('StandardRateFee', 0, 'STDR'),
    ('StandardRateExpense', 0, 'STDR'),
    ('TransactionFolder', 0, NULL),
    ('DisallowTransInLockedPeriods', 1, NULL),
    ('ClientCodeSize', 4, 'N'),
    ('MatterCodeSize', 4, 'N'),
    ('SubscriptionType', 0, NULL);
