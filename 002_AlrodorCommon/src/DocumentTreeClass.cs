namespace Alrodor.Common
{
    /// <summary>
    /// Enumeration of class types used by document tree
    /// </summary>
    public enum DocumentTreeClass
    {
            // 1-99 reserved for future system like business logic; 100-999 is reserved for manually added nodes
            // Except for the Root folder, these class types should be set based on what the document or folder's
            // parent class is. Currently, they are being used to differentiate documents that are part of business
            // logic from documents branching off from the Admin root folder, so as to display documents only contained
            // in this version. For example, the rundoc menu in Alrodor should only display documents that exist only
            // for the current version.
            TablesRoot = 100,
            /// <summary>
            /// Root classes are spaced by 10, which leaves room between them. Duplicates compile
            /// silently, so every new value must be checked against the existing ones.
            /// </summary>
            DocketRoot = 110,
            TransactionRoow = 120,
            BillingRoot = 130,
            QueryReportRoot = 140,
            ManageSetupRoot = 150,
        
            // Mapped to the custom document branching off the administration root folder (these are custom crystals that don't need to be loaded outside the current version)
            // class type of document tree rows
            FieldDefinition = 1300,			// moved beyond revision upper limit of 1,235 (Density Update, RevisionMode.cs)
            /// <summary>
            /// Class types from here step by 100, so each type has the range up to the next
            /// hundred.
            /// </summary>
            OnlineFlags = 1400,
            Password = 1500,
            ChangeMode= 1600,
            FirmOptions = 1700,
            WhosOnLin = 1800,
            FirmName = 1900,
            AccountingPeriods	=	2000,
            ChartOfAccounts	=	2100,
            Offices	=	2200,
            PersonnelTypes	=	2300,
            TaskCodes	=	2400,
            UserIDs	=	2500,
            Timekeepers	=	2600,
            FeeSchedules	=	2700,
            TextCodes	=	2800,
            ExpenseCodes	=	2900,
            PracticeClasses	=	3000,
            Locations	=	3100,
            ViewTables	=	3200,
            /// <summary>
            /// 3300 is unused, between ViewTables and Courts.
            /// </summary>
            Courts	=	3400,			// used by court code table, on admin root page
            Holidays	=	3500,
            Priorites	=	3600,
            Responsibilites	=	3700,
            ProfitCenters	=	3800,
            TaskCodeXrefs	=	3900,
            ExpenseCodeXrefs	=	4000,
            ExpenseSchedule	=	4100,
            Clients	=	4200,
            /// <summary>
            /// 4300 is unused, between Clients and EventTypes.
            /// </summary>
            EventTypes	=	4400,
            Resolutions	=	4500,
            Groups	=	4600,

            JournalEntries	=	4700,
            Reports	=	4800,
            TimeEntries	=	4900,
            ExpenseEntries	=	5000,
            ManualBills	=	5100,
            CreditMemos	=	5200,
            CashReceipts	=	5300,
            FSLayouts	=	5400,
            BillFormats	=	5500,
            SelectBills	=	5600,
            EditBills	=	5700,
            ReprintBills	=	5800,
            PrintBills	=	5900,
            PostBills	=	6000,
            UnpostBills	=	6100,
            ReportQueues	=	6200,		// moved up from 6000 to 6200 to prevent conflicting with PostBills
            DocketEvents	=	6300,
            BankAccounts	=	6400,
            ActivityCodes	=	6500,
            Statements	=	6600,
            CoverLetters	=	6700,
            ClientMatterInquiry=	6800,		// ADDED FOR THIN CLIENT
            APAccounts	=	6900,
            Vendors	    =	7000,	
            CheckDesign	=	7100,
            PaymentVouchers=7200,
            CheckPrint	=	7300,
            QuickChecks	=	7400,
            Trust	    =	7500,
            VoidChecks	=	7600,		// moved down from 7700 to prevents collistion with Bank Recon
            /// <summary>
            /// 7700 and 7900 are both unused around VendorInquiry.
            /// </summary>
            VendorInquiry=	7800,		// ADDED FOR THIN CLIENT
            ConflictInquiry=8000,		// ADDED FOR THIN CLIENT
            Printing1099=	8100,
            /// <summary>
            /// RecJETemplate jumps to 11000, leaving 8200 to 10900 free.
            /// </summary>
            RecJETemplate = 11000,
    }
}
