/*
 * Creates and maintains the application's password-protected Jet database file. CreateDB makes the
 * file through an ADOX Catalog. Each table is then built by passing a fixed CREATE TABLE string
 * from a private definition method to CreateTable, or to DropRecreate to rebuild it.
 * BackupDatabase and RestoreDatabase copy the file to and from a password-protected zip archive.
 * All SQL runs on one shared OleDbConnection, which each executing method opens if needed and
 * closes in its finally block. Results come back as status strings (a bool for DropTable), never
 * as exceptions, and CreateDB must succeed before the table methods can reach the file.
 */
using System;
using System.Linq;
using ADOX;
using System.Data.OleDb;
using System.Data;
using Ionic.Zip;

namespace ApplicationEngine
{
    /// <summary>
    /// The public methods never throw for database or archive errors: callers must inspect the
    /// returned text, and most failures are also logged through FileUtility.
    /// </summary>
    public class AccessDatabaseCreator
    {
        /// <summary>
        /// Only CreateDB uses this catalog, and it releases it in every path. The catalog is
        /// therefore usable for one CreateDB call per instance.
        /// </summary>
        Catalog cat = new Catalog();
        /// <summary>
        /// Built from the static connectionString, which is already initialised when instances are
        /// created. Every SQL method runs on this one connection and leaves it closed between
        /// calls.
        /// </summary>
        OleDbConnection con = new OleDbConnection(connectionString);


        public AccessDatabaseCreator()
        { }

        /// <summary>
        /// The SQL methods already close the connection in their finally blocks, so after they
        /// return this is normally a no-op; it only acts when the connection is not Closed.
        /// </summary>
        public void CloseConnection()
        {
            if (con.State != ConnectionState.Closed)
                con.Close();
        }

        /// <summary>
        /// Returns "Database successfully created", "Database Already exist", or the exception
        /// message. A caller can only tell success from failure by comparing the text.
        /// </summary>
        public string CreateDB()
        {
            // An existing file is never recreated, so existing data is left in place and only a
            // message is logged and returned.
            if (System.IO.File.Exists(filename) == false)
            {
                try
                {
                    //creates the database file.
                    cat.Create(connectionString);

                    return "Database successfully created";
                }
                catch (Exception ex)
                {
                    // The failure is logged and its message becomes the return value, so the
                    // caller sees the same text that was logged.
                    FileUtility.WriteToLogFile(ex.Message + "---AccessDatabaseCreator.cs CreateDB ");
                    return ex.Message;
                }
                finally
                {
                    //closes the database so that you can write to it
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cat);
                }
            }
            else
            {
                // The catalog is released in this branch too, so both branches leave cat released
                // whether or not a file was created.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cat);
                FileUtility.WriteToLogFile("Database Already exist---AccessDatabaseCreator.cs CreateDB ");
                return "Database Already exist";
            }
        }

        /// <summary>
        /// Runs createString on the shared connection; tbName is used only to build the success
        /// message. For example, tbName "address" returns "ADDRESS Table created successfully". Any
        /// failure, such as a table that already exists, returns the exception message instead.
        /// </summary>
        public string CreateTable(string createString, string tbName)
        {

            OleDbCommand cmd = new OleDbCommand(createString, con);
            try
            {
                // Opens the connection only when it is not already open, so calls made while it is
                // open reuse it.
                if (con.State == ConnectionState.Open) { }
                else con.Open();
                cmd.ExecuteNonQuery();
                return tbName.ToUpper() + " Table created successfully";

            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile(ex.Message + "---AccessDatabaseCreator.cs CreateDB ");
                return ex.Message;
            }
            finally
            {
                // Runs on success and failure alike, so the connection is never left open by this
                // method.
                if (con.State == ConnectionState.Closed) { }
                else con.Close();
            }


        }//End of Create Table

        /// <summary>
        /// The name is wrapped in square brackets so reserved words such as Image still parse. Any
        /// failure, including a table that does not exist, gives false; the reason is only written
        /// to the log.
        /// </summary>
        public bool DropTable(string tbName)
        {
            string dropStr = "DROP TABLE [" + tbName + "]";
            OleDbCommand cmd = new OleDbCommand(dropStr, con);
            try
            {
                if (con.State == ConnectionState.Open) { }
                else con.Open();
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile(ex.Message + "---AccessDatabaseCreator.cs DropTable ");
                return false;
            }
            finally
            {
                if (con.State == ConnectionState.Closed) { }
                else con.Close();
            }
        }//End of DropTable

        /// <summary>
        /// Creation is attempted only after the drop succeeded. If the table does not exist yet,
        /// the drop fails, nothing is created and the "Unable to DROP" text is returned. A fresh
        /// database therefore needs the CreateXxx methods, not the DropRecreate ones.
        /// </summary>
        public string DropRecreate(string createString, string tbName)
        {
            bool result = DropTable(tbName);
            if (result)
            {
                return CreateTable(createString, tbName);
            }
            else
            {
                FileUtility.WriteToLogFile("Unable to DROP " + tbName.ToUpper() + " table.Please contact your System Admin ---AccessDatabaseCreator.cs CreateDB ");
                return "Unable to DROP " + tbName + " table\r\n\r\n Please contact your System Admin";
            }

        }

        /// <summary>
        /// Returns exactly "Query Successful" on success. CreateLoginTable compares against that
        /// literal, so changing it would make every login-table creation look like a failure.
        /// </summary>
        public string RunNonQuery(string createString)
        {
            OleDbCommand cmd = new OleDbCommand(createString, con);
            try
            {
                if (con.State == ConnectionState.Open) { }
                else con.Open();
                cmd.ExecuteNonQuery();                 
                return "Query Successful";                 
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile(ex.Message + "---AccessDatabaseCreator.cs RunNonQuery ");
                return ex.Message;               
            }
            finally
            {
                if (con.State == ConnectionState.Closed) { }
                else con.Close();
            }
        }



        /// <summary>
        /// Each private XxxTable method returns a fixed Jet SQL CREATE TABLE statement, where
        /// Text(n) limits a column to n characters. Address reads these columns by name, so
        /// renaming one here also requires changing that class.
        /// </summary>
        private string AddressTable()
        {
            string addressString = "CREATE TABLE address ( [ID] Text(20) NOT NULL, " +
                        "[No] integer NULL, " +
                        "[Street] Text(20) NOT NULL, " +
                        "[Area] Text(15) NULL, " +
                        "[Town] Text(15) NULL, " +
                        "[BusStop] Text(15) NULL, " +
                        "[LGA] Text(15) NULL, " +
                        "[State] Text(15) NULL, " +
                        "[Country] Text(20) NULL, " +                        
                        "[Phone] Text(14) NULL, " +
                        "[Owner] Text(20) NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT PK_address PRIMARY KEY([ID]))";
            return addressString;
        }
        /// <summary>
        /// Fails with the provider's message if the address table already exists.
        /// </summary>
        public string CreateAddressTable()
        {
            return CreateTable(this.AddressTable(),"address");
        }
        public string DropRecreateAddressTable()
        {
            return DropRecreate(this.AddressTable(), "address");
        }
        /// <summary>
        /// A key/value table: Datakey is the primary key, so each key can be stored once, with a
        /// value of up to 150 characters.
        /// </summary>
        private string AppOwnerTable()
        {
            string appOwnerString = "CREATE TABLE appOwner(" +
                        " Datakey Text(40) NOT NULL, " +
                        "[Value] Text(150) NOT NULL, " +                        
                        "CONSTRAINT PK_appOwner PRIMARY KEY (Datakey))";
            return appOwnerString;                        
        }
        public string CreateAppOwnerTable()
        {
            return CreateTable(this.AppOwnerTable(),"appOwner");
        }
        public string DropRecreateAppOwnerTable()
        {
            return DropRecreate(this.AppOwnerTable(), "appOwner");
        }
        /// <summary>
        /// Table and column names are bracketed throughout, which keeps names that clash with
        /// reserved words, such as Name, parsing correctly.
        /// </summary>
        private string BankTable()
        {
            string bankString = "CREATE TABLE [bank](" +
                        " [ID] Text(20) NOT NULL, " +
                        "[Name] Text(40) NOT NULL, " +                        
                        "[Branch] Text(40) NOT NULL, " +
                        "[AccountNumber] Text(50) NULL, " +                        
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NULL, "+
                        "CONSTRAINT PK_bank PRIMARY KEY([ID]))";
                   return bankString; 
        }
        public string CreateBankTable()
        {
            return CreateTable(this.BankTable(),"bank");
        }
        public string DropRecreateBankTable()
        {
            return DropRecreate(this.BankTable(), "bank");
        }
        /// <summary>
        /// The cell ID is limited to five characters. Address, Leader, AssistantLeader and Host are
        /// Text(20), the same width as the ID columns of address and person.
        /// </summary>
        private string CellTable()
        {
            string cellString = "CREATE TABLE [cell](" +
                        " [ID] Text(5) NOT NULL, " +
                        "[Name] Text(50) NOT NULL, " +
                        "[Address] Text(20) NOT NULL, " +
                        "[Leader] Text(20) NULL, " +
                        "[AssistantLeader] Text(20) NULL, " +
                        "[Host] Text(20) NULL, " +
                        "[Remark] Text(150) NULL, "+
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_cell] PRIMARY KEY([ID]))";
                   return cellString;
        }
        public string CreateCellTable()
        {
            return CreateTable(this.CellTable(),"cell");
        }
        public string DropRecreateCellTable()
        {
            return DropRecreate(this.CellTable(), "cell");
        }
        private string ChurchProjectTable()
        {
        string churchProjString = "CREATE TABLE [churchProject](" +
                        " [ID] Text(20) NOT NULL, " +
                        "[Description] Text(40) NOT NULL, " +
                        "[Remark] Text(150) NULL, "+
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_churchProject] PRIMARY KEY([ID]))";
                   return churchProjString;
        }
        public string CreateChurchProjectTable()
        {
            return CreateTable(this.ChurchProjectTable(),"churchProject");
        }
        public string DropRecreateChurchProjectTable()
        {
            return DropRecreate(this.ChurchProjectTable(), "churchProject");
        }
        /// <summary>
        /// The table is created as "dept", and both wrappers below pass that same name so messages
        /// and drops match.
        /// </summary>
        private string DepartmentTable()
        {
            string departmentString = "CREATE TABLE [dept](" +
                        " [ID] Text(5) NOT NULL, " +                        
                        "[Name] Text(100) NOT NULL, " +
                        "[Leader] Text(20) NULL, " +
                        "[AssistantLeader] Text(20) NULL, " +
                        "[Remark] Text(30) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_dept] PRIMARY KEY([ID]))";
                   return departmentString;
        }
        public string CreateDepartmentTable()
        {
            return CreateTable(this.DepartmentTable(),"dept");
        }
        public string DropRecreateDepartmentTable()
        {
            return DropRecreate(this.DepartmentTable(), "dept");
        }
        /// <summary>
        /// mainChurch has the same columns as dept and association. Group's constructor reads Name,
        /// Leader, AssistantLeader, Remark and DateCreated from rows of this shape. No DropRecreate
        /// method exists for mainChurch or association.
        /// </summary>
        private string MainChurchTable()
        {
            string mainChurchString = "CREATE TABLE [mainChurch](" +
                        " [ID] Text(5) NOT NULL, " +
                        "[Name] Text(100) NOT NULL, " +
                        "[Leader] Text(20) NULL, " +
                        "[AssistantLeader] Text(20) NULL, " +
                        "[Remark] Text(30) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_mainChurch] PRIMARY KEY([ID]))";
                   return mainChurchString;
        }
        public string CreateMainChurchTable()
        {
            return CreateTable(this.MainChurchTable(),"mainChurch");
        }
        private string AssociationTable()
        {
            string associationString = "CREATE TABLE [association](" +
                        " [ID] Text(5) NOT NULL, " +
                        "[Name] Text(100) NOT NULL, " +
                        "[Leader] Text(20) NULL, " +
                        "[AssistantLeader] Text(20) NULL, " +
                        "[Remark] Text(30) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_association] PRIMARY KEY([ID]))";
                   return associationString;
        }
        public string CreateAssociationTable()
        {
            return CreateTable(this.AssociationTable(),"association");
        }
        /// <summary>
        /// The Image column uses Jet's IMAGE type, which holds binary data. It is NOT NULL, so
        /// every row must carry image bytes.
        /// </summary>
        private string ImageTable()
        {
            string imageString = "CREATE TABLE [Image](" +
                        " [ID] Text(20) NOT NULL, " +
                        "[Image] Image NOT NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "CONSTRAINT [PK_Image] PRIMARY KEY([ID]))";
                   return imageString;
        }
        public string CreateImageTable()
        {
            return CreateTable(this.ImageTable(),"Image");
        }
        public string DropRecreateImageTable()
        {
            return DropRecreate(this.ImageTable(), "Image");
        }
        /// <summary>
        /// UserName is the primary key, so each user name can appear only once. SecurityQuestion
        /// and Answer are required along with the password.
        /// </summary>
        private string LoginTable()
        {
            string loginString = "CREATE TABLE [loginTable](" +
                        " [UserName] Text(32) NOT NULL, " +
                        "[Password] Text(32) NOT NULL, " +
                        "[SecurityLevel] integer NULL, " +
                        "[SecurityQuestion] Text(50) NOT NULL, " +
                        "[Answer] Text(50) NOT NULL, " +
                        "[Email] Text(40) NULL, " +
                        "[Mobile] Text(14) NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT PK_LoginTable PRIMARY KEY([UserName]))";
                   return loginString;
        }
        /// <summary>
        /// Creates loginTable and then inserts a default admin account. The result of the create
        /// step is returned whenever the insert succeeds or finds the row already present. If the
        /// table already existed, the create step's error text is returned even though the table is
        /// usable.
        /// </summary>
        public string CreateLoginTable()
        {

            string result = CreateTable(this.LoginTable(),"loginTable");            

            // The insert supplies only the five columns that the definition needs or uses here;
            // Email, Mobile, Remark and DateCreated are left NULL.
            string insertAdmin =
                "INSERT INTO loginTable ([UserName], [Password], [SecurityLevel], [SecurityQuestion], [Answer]) VALUES ('admin','123456','9','Company Name','Example Systems')";
            string insertStatus = RunNonQuery(insertAdmin);
            if (insertStatus == "Query Successful")
            {
                return result;
            }
            else if (insertStatus.Contains("The changes you requested to the table were not successful because they would create duplicate values"))
                {
                    return result;
                }
                else
                {
                    // Any other insert failure drops the table, so a later CreateLoginTable starts
                    // from no table rather than one without an admin row.
                    DropTable("loginTable");
                    return "Cannot create Login Table";
                }
        }
        public string DropRecreateLoginTable()
        {
            return DropRecreate(this.LoginTable(), "loginTable");
        }
        /// <summary>
        /// The Men, Women and Children counts, MeetingDate and Time are all NOT NULL, so every
        /// insert into meeting must supply them.
        /// </summary>
        private string MeetingTable()
        {
            string meetingString = "CREATE TABLE [meeting](" +
                        " [ID] Text(10) NOT NULL, " +
                        "[Description] Text(40) NOT NULL, " +
                        "[Type] Text(10) NOT NULL, " +
                        "[Frequency] text(20) NOT NULL, " +
                        "[MeetingDate] DATETIME NOT NULL, " +
                        "[Venue] Text(20) NULL, " +
                        "[Time] Text(10) NOT NULL, " +
                        "[Men] integer NOT NULL, " +
                        "[Women] integer NOT NULL, " +
                        "[Children] integer NOT NULL, " +
                        "[BibleText] Text(30) NULL, " +
                        "[Preacher] Text(40) NULL, " +
                        "[Topic] Text(100) NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_meeting] PRIMARY KEY([ID]))";
            return meetingString;
        }
        public string CreateMeetingTable()
        {
            return CreateTable(this.MeetingTable(),"meeting");
        }
        public string DropRecreateMeetingTable()
        {
            return DropRecreate(this.MeetingTable(), "meeting");
        }
        /// <summary>
        /// StartDate, GroupID and DateCreated are required here, unlike most tables, where
        /// DateCreated may be NULL.
        /// </summary>
        private string MembersTable()
        {
            string memberString = "CREATE TABLE [members](" +
                        " [ID] Text(25) NOT NULL, " +
                        "[PersonID] Text(20) NOT NULL, " +
                        "[Status] Text(25) NULL, " +
                        "[MembershipLevel] Text(25) NULL, " +
                        "[TitheCardID] Text(20) NULL, " +
                        "[DeptID] Text(20) NULL, " +
                        "[StartDate] DATETIME NOT NULL, " +
                        "[GroupID] Text(20) NOT NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NOT NULL, "+
                        "CONSTRAINT [PK_members] PRIMARY KEY([ID]))";
            return memberString;
        }
        public string CreateMembersTable()
        {
            return CreateTable(this.MembersTable(),"members");
        
        }
        public string DropRecreateMembersTable()
        {
            return DropRecreate(this.MembersTable(), "members");
        }
        /// <summary>
        /// The wrappers pass "Offering" while the table is created as offering. Jet table names are
        /// case-insensitive, so both refer to the same table; the name only changes the casing of
        /// messages.
        /// </summary>
        private string OfferingTable()
        {
            string offeringString = "CREATE TABLE [offering](" +
                        " [ID] Text(5) NOT NULL, " +
                        "[Description] Text(40) NOT NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_offering] PRIMARY KEY([ID]))";
            return offeringString;
        }
        public string CreateOfferingTable()
        {
            return CreateTable(this.OfferingTable(),"Offering");
        }
        public string DropRecreateOfferingTable()
        {
            return DropRecreate(this.OfferingTable(), "Offering");
        }

        private string OfferingGroupTable()
        {
            string offeringGroupString = "CREATE TABLE [offeringGroup](" +
                        "[ID] Text(20) NOT NULL," +
                        "[Description] Text(40) NOT NULL," +
                        "[ApplyTo] Text(20) NULL," +
                        "[Remark] Text(150) NULL," +
                        "[DateCreated] DATETIME NULL," +
                        "CONSTRAINT [PK_offeringGroup] PRIMARY KEY([ID]))";
            return offeringGroupString;
        }
        public string CreateOfferingGroupTable()
        {
            return CreateTable(this.OfferingGroupTable(),"OfferingGroup");
        }
        public string DropRecreateOfferingGroupTable()
        {
            return DropRecreate(this.OfferingGroupTable(), "OfferingGroup");
        }
        /// <summary>
        /// The key is the pair (Person1ID, Person2ID), so one relationship is stored per ordered
        /// pair. Rows (A, B) and (B, A) are distinct and can both exist.
        /// </summary>
        private string P2PrelationshipTable()
        {
            string p2pString = "CREATE TABLE [P2Prelationship](" +
                        " [Person1ID] Text(20) NOT NULL, " +
                        "[Person2ID] Text(20) NOT NULL, " +
                        "[P2PRelationship] Text(20) NOT NULL, " +
                        "[Remark] Text(150) NULL, "+
                        "[DateCreated] DATETIME NULL, "+
                        "CONSTRAINT PK_P2PRelationship PRIMARY KEY([Person1ID],[Person2ID]))";
            return p2pString;
        }
        public string CreateP2PrelationshipTable()
        {
            return CreateTable(this.P2PrelationshipTable(),"P2Prelationship");
        }
        public string DropRecreateP2PrelationshipTable()
        {
            return DropRecreate(this.P2PrelationshipTable(), "P2Prelationship");
        }
        /// <summary>
        /// Amount uses Jet's Currency type, a fixed-point number. Type is limited to two
        /// characters.
        /// </summary>
        private string PaymentsTable()
        {
            string paymentsStr = "CREATE TABLE [payments](" +
                        " [ID] text(20) NOT NULL, " +
                        "[Description] Text(50) NOT NULL, " +
                        "[Amount] Currency NOT NULL, " +
                        "[Type] Text(2) NOT NULL, " +
                        "[Payer] Text(80) NULL, " +
                        "[Bank] Text(20) NULL, " +
                        "[AppliedTo] Text(20) NULL, " +
                        "[PaymentDate] DATETIME NOT NULL, " +
                        "[PaymentGroup] integer NULL, " +
                        "[Remark] Text(150) NULL, " +
                        "[DateCreated] DATETIME NOT NULL, " +
                        "CONSTRAINT [PK_payments] PRIMARY KEY([ID]))";
            return paymentsStr;
        }
        public string CreatePaymentsTable()
        {
            return CreateTable(this.PaymentsTable(),"payments");
        }
        public string DropRecreatePaymentsTable()
        {
            return DropRecreate(this.PaymentsTable(), "payments");
        }
        /// <summary>
        /// ID is Text(12), shorter than the Text(20) columns elsewhere that refer to people, such
        /// as PersonID in members.
        /// </summary>
        private string PersonTable()
        {
            string personString = "CREATE TABLE [person](" +
                        " [ID] Text(12) NOT NULL, " +
                        "[Firstname] Text(30) NOT NULL, " +
                        "[Middlename] Text(30) NULL, " +
                        "[Surname] Text(30) NOT NULL, " +
                        "[DateOfBirth] DATETIME NOT NULL, " +
                        "[HomeAddress] Text(20) NULL, " +
                        "[OfficeAddress] Text(20) NULL, " +
                        "[Occupation] Text(20) NULL, " +
                        "[LGA] Text(20) NULL, " +
                        "[State] Text(20) NULL, " +
                        "[Nationality] Text(20) NULL, " +
                        "[Mobile] Text(14) NULL, " +
                        "[Mobile2] Text(14) NULL, " +
                        "[Email] Text(100) NULL, " +
                        "[Remark] Text(200) NULL, " +
                        "[MaritalStatus] Text(15) NULL, " +
                        "[Sex] Text(8) NULL, " +
                        "[DateCreated] DATETIME NULL, " +
                        "CONSTRAINT [PK_person] PRIMARY KEY([ID]))";
            return personString;
        }
        public string CreatePersonTable()
        {
            return CreateTable(this.PersonTable(), "person");
        }
        public string DropRecreatePersonTable()
        {
            return DropRecreate(this.PersonTable(), "person");
        }
        /// <summary>
        /// Owner is required; the issue and expiry dates are optional.
        /// </summary>
        private string TitheCardTable()
        {
            string titheCardString = "CREATE TABLE [titheCard](" +
                        " [ID] Text(20) NOT NULL, " +
                        "[Description] Text(100) NOT NULL, " +
                        "[Owner] Text(20) NOT NULL, " +
                        "[IssuedDate] DATETIME NULL, " +
                        "[ExpiredDate] DATETIME NULL, " +
                        "[Remark] Text(100) NULL, " +
                        "[DateCreated] DATETIME NULL, "+
                        "CONSTRAINT [PK_titheCard] PRIMARY KEY([ID]))";
            return titheCardString;
        }
        public string CreateTitheCardTable()
        {
            return CreateTable(this.TitheCardTable(), "titheCard");
        }
        public string DropRecreateTitheCardTable()
        {
            return DropRecreate(this.TitheCardTable(), "titheCard");
        }

        /// <summary>
        /// Zips the database file into bkpath and returns a status string. A failure is returned as
        /// "Error: Backup Failed. " plus the message and is not logged.
        /// </summary>
        public string BackupDatabase(string bkpath)
        {
            // The archive name is the database name without its extension, an underscore, and
            // today's date as rendered by the current culture with slashes, spaces and colons
            // removed. Backups made on the same day therefore get the same file name.
            string bkfileonly = System.IO.Path.GetFileNameWithoutExtension(dbName) + "_" + DateTime.Today.ToString().Replace("/", "").Replace(" ", "").Replace(":", "") + ".zip";
            string bkFile = System.IO.Path.Combine(bkpath, bkfileonly);
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    // The zip uses the same password as the database itself, so restoring requires
                    // that same value.
                    zip.Password = dbPassword;
                    // The empty directory argument puts the file at the root of the archive, so
                    // extraction writes it straight into the target folder.
                    zip.AddFile(ThisApplication.DataDirectory + dbName, "");
                    zip.Save(bkFile);
                }

                   
                return "Backup successful! ";
            }
            catch (Exception ex)
            {
                return "Error: Backup Failed. " + ex.Message;
            }
        }

        /// <summary>
        /// Extracts the archive into RestoreDirectory, not the live DataDirectory. The success
        /// message asks the user to restart the application to complete the restore.
        /// </summary>
        public string RestoreDatabase(string bkFile)
        {
            try
            {

                using (ZipFile zip = ZipFile.Read(bkFile))
                {
                    zip.Password = dbPassword;
                    // Every entry is checked before anything is extracted. If any path would land
                    // outside RestoreDirectory, an IOException stops the restore and its message
                    // is returned.
                    EnsureEntriesWithin(zip, ThisApplication.RestoreDirectory);
                    zip.ExtractAll(ThisApplication.RestoreDirectory);
                }
                return "Database Restore successful! \r\n\r\n Application will close. Kindly restart the application to complete restore process";
                
            }
            catch (Exception ex)
            {
                return "Error: Database Restore Failed \r\n\r\n" + ex.Message;
            }
        }

        /// <summary>
        /// Throws if any entry's resolved path falls outside targetDir. A null or empty targetDir
        /// means the current directory.
        /// </summary>
        private static void EnsureEntriesWithin(ZipFile zip, string targetDir)
        {
            string baseDir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(targetDir) ? "." : targetDir);
            // Adding a trailing separator stops a sibling folder from passing the check. For
            // example, "C:\restoreX\a.mdb" does not start with "C:\restore\".
            string basePrefix = baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                ? baseDir
                : baseDir + System.IO.Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zip)
            {
                // GetFullPath resolves ".." segments. With base "C:\data\restore", the entry
                // "..\x.mdb" becomes "C:\data\x.mdb", fails the prefix test and throws. The
                // comparison ignores case.
                string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, entry.FileName));
                if (!target.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(target, baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    throw new System.IO.IOException("Archive entry lies outside the restore folder: " + entry.FileName);
                }
            }
        }



        /// <summary>
        /// Serves both as the Jet database password in connectionString and as the zip password for
        /// backup and restore.
        /// </summary>
        private static string dbPassword = "DB_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// The file name is joined to ThisApplication.DataDirectory to form filename, and backup
        /// archives are named after it.
        /// </summary>
        private static string dbName = "ChurchDB.mdb";
        /// <summary>
        /// Static initialisers run in textual order, so dbPassword and dbName must be declared
        /// before filename and connectionString.
        /// </summary>
        private static string filename = ThisApplication.DataDirectory + dbName;
        /// <summary>
        /// Uses the Jet 4.0 OLE DB provider with the database password. Both the shared connection
        /// and the ADOX Create call take this string.
        /// </summary>
        private static string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Jet OLEDB:Database Password=" + dbPassword;



    }//End of class
}//End of namespace
