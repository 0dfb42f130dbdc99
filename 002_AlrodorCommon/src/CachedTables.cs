namespace Alrodor.Common
{
    /// <summary>
    /// Each member's number comes from its position unless it is set explicitly. Values fall into
    /// two ranges: 1 to 71 here, and 100 upward from AlertLog.
    /// </summary>
    public enum CachedTables
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named member.
        /// </summary>
        AccountingPeriod = 1,
        AccountingYear,
        ActivityCode,
        ActivityCodeFavorite,
        ActivityCodeMostRecent,
        ClientFavorite,
        Client,			// real name (e.g. Clients)
        ClientMostRecent,
        Employee,
        EmployeeFavorite,
        EmployeeMostRecent,
        ExpenseCode,
        ExpenseCodeFavorite,
        ExpenseCodeMostRecent,
        ExpenseEntry,
        ExpenseEntryApproval,
        ExpenseEntrySplit,
        ExpenseSchedule,
        ExpenseScheduleRate,
        FeeSchedule,
        Filters,
        Layout,
        MatterFavorite,
        Matter,
        MatterMostRecent,
        OrganizationalUnit,
        OrganizationalUnitApplication,
        OrganizationalUnitApprover,
        OrganizationalUnitEmployee,
        OrganizationalUnitGroup,
        OrganizationalUnitMember,
        OrganizationalUnitSetting,
        OrganizationalUnitSettingDefinition,
        OrganizationalUnitTeam,
        OrganizationalUnitTeamMember,
        PersonnelType,
        PersonnelTypeRate,
        ResponsibleAttorney,
        SystemParameter,
        TaskCode,
        TaskCodeFavorite,
        TaskCodeMostRecent,
        TaskCodeRate,
        TextCode,
        TimeEntry,
        TimeEntryApproval,
        TimeEntrySplit,
        TimekeeperRate,
        FilterTeam,
        FilterEmployee,
        LayoutTeam,
        LayoutEmployee,
        LayoutFavorite,
        FilterFavorite,
        // these have been dependent
        PracticeClass,
        OfficeCode,
        AIReportFavorites,
        DistributedReports,
        DistributionScheduleTasks,
        DistributionTargets,
        DistributionTargetType,
        LocalCacheScript,
        OrganizationalUnitPermission,
        OrganizationalUnitPermissionDefinition,
        OrganizationalUnitPermissionType,
        OrganizationalUnitReport,
        OrganizationalUnitReportPermissions,
        OrganizationalUnitSnapIn,
        OrganizationalUnitSnapInPermissions,
        OrganizationalUnitTypeDefinition,
        /// <summary>
        /// ScheduleTasks is 71, the last value in the low range. Up to 28 members can be added here
        /// before reaching AlertLog's pinned 100.
        /// </summary>
        ScheduleTasks,
        // TYPE = 99 (BIT.BI.DB)
        AlertLog = 100,
        APAccount,
        ARBill,
        ARBillChangeLog,
        ARExpenseAllocation,
        ARFeeAllocation,
        ARFeeTaskAllocation,
        ARMatterAllocation,
        ARMatterTrust,
        ARPostBatch,
        ARPostDetail,
        Attachment,
        BankAccount,
        BankReconciliationHistory,
        BillCopy,
        BilledExpenses,					//used to be in TYPE=33, change order effect for 99, recompile all the dbscript
        BilledTime,						//used to be in TYPE=33
        BillFormat,
        BillFormatItem,
        BillingAddress,
        BillLayout,
        BillLayoutBase,                 // used to be in TYPE = 35
        BillLayoutDependencies,         // used to be in TYPE = 35
        BillLayoutFunction,             // used to be in TYPE = 35
        BillLayoutSection,              // used to be in TYPE = 35
        BillLayoutSegment,              // used to be in TYPE = 35
        BillLayoutTransformation,       // used to be in TYPE = 35
        BillTo,
        BankAccountGLAccount,
        CashReceipt,
        CashReceiptsBatch,
        CheckBatchCheck,				//used to be in TYPE=33
        CheckBatchCheckDetail,			//used to be in TYPE=33
        ChartBudget,
        ChartNote,						//not in audit or integrity, used to be in TYPE=33
        ChartOfAccounts,
        CheckBatch,
        CheckLayout,					// used to be in TYPE = 35
        CheckRegister,
        ClientNote,						//not in audit or integrity, used to be in TYPE=33
        ClientUDF,
        ClientOriginatingAttorney,
        CreditMemoExpenseAllocation,
        CreditMemoFeeAllocation,
        CompiledMetrics,
        Conflict,
        ConflictKeyword,
        ConflictSearch,
        ConflictStorage,
        ConflictStorageObjects,
        CourtCode,
        CashReceiptARAllocation,
        CreditMemo,
        CreditMemoBatch,
        CashReceiptExpenseAllocation,
        CashReceiptFeeAllocation,
        CashReceiptNonClientAllocation,
        CashReceiptPrepaidAllocation,
        CashReceiptTrustAllocation,
        DeletedRows,
        DistributionLog,
        DistributionQueue,
        DocumentClass,			// used to be in TYPE = 35
        DocumentListColumn,		// used to be in TYPE = 35
        DocumentManager,		// used to be in TYPE = 35
        DocumentTree,			// used to be in TYPE = 35
        EBillLayout,			// used to be in TYPE = 35
        EmployeeGLAccount,
        EmployeeFilter,
        EmployeeLayout,
        EmployeeOption,
        EmployeePermission,
        EmployeePermissionDefinition,
        EmployeeUDF,
        EmployeeParameter,
        EventType,
        EventTypeRequireResponse,
        EventTypeUdfDefinition,
        ExpenseBatchDetail,				//not in audit or integrity, used to be in TYPE=33
        ExpenseCodeGLAccount,
        ExpenseCodeCrossReference,		//not in audit or integrity, used to be in TYPE=33
        ExpenseCodeCrossReferenceList,
        ExpenseDetailDistribution,		//not in audit or integrity, used to be in TYPE=33
        ExpenseBatch,					//not in audit or integrity, used to be in TYPE=33
        ExpenseBatchImportError,		//not in audit or integrity, used to be in TYPE=33
        ExpenseEntryAttachment,			//not in audit or integrity, used to be in TYPE=33
        ExpenseEntryLink,				//not in audit or integrity, used to be in TYPE=33
        ExpenseEntryMostRecent,			//not in audit or integrity, used to be in TYPE=33
        ExpenseSummaryByPeriod,			//not in audit or integrity, used to be in TYPE=33
        ExpenseSummaryInceptionToDate,	//not in audit or integrity, used to be in TYPE=33
        FeeSummaryByPeriod,				//not in audit or integrity, used to be in TYPE=33
        FeeSummaryInceptionToDate,		//not in audit or integrity, used to be in TYPE=33
        FilterMember,
        FeeScheduleLayout,
        FeeScheduleLayoutItem,
        GroupCode,
        GroupDefinition,
        GroupMember,
        Holiday,
        HolidaySchedule,
        JournalEntryBatch,
        JournalEntryBatchDetail,
        JournalEntryBatchDetailItem,
        JournalEntryBatchImportError,
        JournalEntryTemplate,
        JournalEntryTemplateDetail,		//used to be in TYPE=33
        JournalEntryTemplateUsers,
        JournalEntry,
        JournalEntryItem,
        AlrodorFieldCategories,
        AlrodorFields,
        AlrodorTableCategories,
        AlrodorTables,
        LayoutMember,
        LedgerHistory,
        LocalCacheScriptType,
        LocationCode,
        Logging,
        ManualBill,
        ManualBillBatch,
        MatterDistributionHistory,
        MatterOriginatingAttorney,
        MatterExpenseBudget,
        MatterFeeBudget,
        MatterNote,					//not in audit or integrity, used to be in TYPE=33
        MatterUDF,
        MetricCategories,
        MetricClassTypes,
        MetricParameters,
        MetricReturnTypes,
        Metrics,
        MobilityApprovedEmails,
        MobilitySettings,
        MobilityTemplates,
        MobilityTokens,
        ModuleRevision,
        OfficeGLAccount,
        OrganizationalUnitSnapInSettings,
        PracticeClassGLAccount,
        PreBill,
        PreBillChangeLog,
        PreBillExpenseDetailItem,
        PrebillExpenseTrustApplied,
        PreBillExpenseRecap,
        PreBillExpenseSummaryDetail,
        PreBillExpenseSummaryItem,
        PreBillFeeItem,
        PreBillFeeRecap,
        PrebillFeeTrustApplied,
        PreBillMatter,
        PrebillMatterTrustApplied,
        PreBillSplitTo,
        PreBillText,
        PriorityCode,
        ProfitCenter,
        Resolution,
        Responsibility,
        Revisions,
        RuleDefinition,
        RuleDetail,
        RuleLayout,
        RuleScope,
        Schedule,
        ScheduleDetail,
        ScheduleItem,
        ScheduleItemDetail,
        SmtpMailConfiguration,
        SplitBill,
        SystemPermissionTab,
        TaskCodeCrossReference,		//not in audit or integrity, used to be in TYPE=33
        TaskCodeCrossReferenceList,
        TimeBatch,					//not in audit or integrity, used to be in TYPE=33
        TimeBatchDetail,			//not in audit or integrity, used to be in TYPE=33
        TimeBatchImportError,		//not in audit or integrity, used to be in TYPE=33
        TimeDetailDistribution,		//not in audit or integrity, used to be in TYPE=33
        TimeEntryAttachment,		//not in audit or integrity, used to be in TYPE=33
        TimeEntryLink,				//not in audit or integrity, used to be in TYPE=33
        TimeEntryMostRecent,		//not in audit or integrity, used to be in TYPE=33
        TimekeeperBudget,
        TimekeeperDiary,			//not in audit or integrity, used to be in TYPE=33
        TimekeeperNote,				//not in audit or integrity, used to be in TYPE=33
        TrustAdjustmentBatch,
        TrustAdjustmentBatchDetail,
        TrustAccount,
        TrustLedger,
        TrustSummaryByPeriod,
        UDFDefinition,
        UnbilledExpense,			//not in audit or integrity, used to be in TYPE=33
        UnbilledTime,				//not in audit or integrity, used to be in TYPE=33
        UserNote,
        VoucherTemplate,
        VoucherTemplateGLDistribution,
        VoucherTemplateUsers,
        Vendor1099,
        Vendor,
        VendorUDF,
        VendorNote,					//not in audit or integrity, used to be in TYPE=33
        VendorSummaryByPeriod,
        ViewDetail,
        Voucher,
        VoucherBatch,
        VoucherBatchDetail,
        VoucherBatchGLDistribution,
        VoucherBatchMatterDistribution,
        VoucherGLDistribution,
        VoucherMatterDistribution,
        VoucherPayment,
        ChartOfAccountsSubDefinition,
        ClientResponsibleTimekeeper,
        ChartOfAccountsSubAccount2,
        ChartOfAccountsSubAccount3,
        ChartOfAccountsSubAccount4,
        ChartOfAccountsSubAccount5,
        ChartOfAccountsSubAccount6,
        ChartOfAccountsSubAccount7,
        ChartOfAccountsSubAccount8,
        MatterResponsibleTimekeeper,
        OrganizationalUnitApplicationSnapIns,
        AttorneyType,
        Budget,
        BudgetChildViews,
        /// <summary>
        /// BudgetGLItem falls on 321, and 322 is left unused.
        /// </summary>
        BudgetGLItem,
        /// <summary>
        /// BudgetNotes is pinned at 323. Each member inserted between AlertLog and here pushes
        /// BudgetGLItem up by one. Two inserts would make it 323, a duplicate that C# compiles
        /// without complaint, which leaves ToString and Enum.Parse ambiguous.
        /// </summary>
        BudgetNotes=323,
        BudgetPeriod,
        BudgetRow,
        BudgetRowChildViews,
        BudgetRowNotes,
        BudgetStatus,
        BudgetType,
        BudgetVarianceType,
        BudgetView,
        BudgetViewNotes,
        ClientFilter,
        ClientFilterAttorneyType,
        ClientFilterOfficeCodes,
        ClientFilterPracticeCodes,
        ClientFilterSpecificClients,
        EmployeeMap,
        Payroll,
        PayrollMaster,
        Dashboard,
        DashboardPage,
        DashboardPageItem,
        DashboardPageViewState,
        BusinessIntelligenceStatus,
        AlertScheduleTasks,
        AlertTemplate,
        DashboardTeam,
        BIPreFetchQuery,
        BudgetSpread,
        BudgetSpreadItem,
        BudgetSpreadOperator,
        BudgetSpreadSource,
        BudgetSpreadUnit,
        ChartCategory,
        ChartCategoryType,
        ChartOfAccountChartCategory,
        ClientMatterInquiryNodes,
        ClientMatterInquiryUserPreferences,
        /// <summary>
        /// ChartOfAccountsSubAccount1 is 360, while SubAccount2 to SubAccount8 are 309 to 315.
        /// Sub-account numbers are therefore not consecutive from 1.
        /// </summary>
        ChartOfAccountsSubAccount1,
        CollectionAging,
        CollectionCommunication,
        CollectionCommunicationMatter,
        CollectionHistory,
        CollectionHistoryEntryType,
        CollectionHistoryXRef,
        CollectionPropertiesClient,
        CollectionPropertiesMatter,
        /// <summary>
        /// CollectionStatus is 369, and 370 is unused.
        /// </summary>
        CollectionStatus,
        /// <summary>
        /// Pinned at 371; anything inserted above this line stops at this fixed value.
        /// </summary>
        CollectionTemplate = 371,
        CollectionTerms,
        /// <summary>
        /// CollectionTerms takes 372 and 373 is skipped, so DistributedAlerts is pinned at 374.
        /// </summary>
        DistributedAlerts = 374,		
        ExpenseEntryTemplate,
        ImportMap,
        MobilityAlias,
        MobilityAliasDetail,
        TextCodeFavorite,
        TextCodeMostRecent,
        TimeEntryTemplate,
        TimeEntryTemplateFavorite,
        TimeEntryTemplateMostRecent,
        ExpenseEntryTemplateFavorite,
        ExpenseEntryTemplateMostRecent,
        CollectionHistoryNotificationLog,
        /// <summary>
        /// Last member, at 387. New members appended here leave every earlier value unchanged.
        /// </summary>
        CollectionAnalysisType,
    }
}
