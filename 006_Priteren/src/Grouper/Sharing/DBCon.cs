/*
 * Opens and manages connections to a single Jet database file, and keeps that file healthy across
 * runs. EnsureDatabase must run first: it sets the static path and connection string and enables
 * connections, then restores, repairs or recreates the file until it passes TestDatabase and
 * TestNonEmpty. Callers get connections from GetConnection, either one fresh OleDbConnection per
 * call or, inside GetReuseContext, one per-thread connection that is handed out and returned
 * repeatedly. Every live DBCon is tracked in a shared set, so Shutdown can drain or force-close
 * them before it cleans and compacts the file. A ".dirty" marker written at startup and removed by
 * a successful compact tells the next run whether compaction has to happen first.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

using Microsoft.Win32;

using Grouper.Network;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
    public class DBCon : IDisposable
    {
    #region Database/Connection Management

        #region Connection Management
        /// <summary>
        /// Suffixes appended to the full database path: the dirty marker exists from the end of
        /// EnsureDatabase until a successful Repair, and the backup is the previous file kept by
        /// Repair.
        /// </summary>
        private const string _strExtDirty       = ".dirty";
        private const string _strExtBak         = ".bak";

        private OleDbConnection _con;
        private static string _strConnection;
        private static string _strFileName;

        /// <summary>
        /// Per-thread slot for the reusable connection. GetReuseContext fills it; GetConnection
        /// empties it while the connection is handed out; Dispose puts it back when the object is
        /// reused.
        /// </summary>
        [ThreadStatic]
        private static DBCon _conThread = null;

        /// <summary>
        /// Builds a connection that, when _fReuse is true, returns itself to the thread slot on
        /// Dispose instead of closing.
        /// </summary>
        private DBCon(bool fReuse) : this()
        {
            _fReuse = fReuse;
        }

        private bool   _fReuse = false;

        /// <summary>
        /// Every DBCon that opened a connection is registered here, so Shutdown can wait for or
        /// close them. The set also serves as the lock object that guards _fEnabled checks and
        /// membership changes.
        /// </summary>
        static private Set _setConnections = new Set();
        static private bool _fEnabled = false;

        /// <summary>
        /// When connections are disabled (before EnsureDatabase or after Shutdown), the object is
        /// neither registered nor opened, and _con stays null. Registration happens under the lock
        /// before the open, so Shutdown's count already includes a connection that is still
        /// opening.
        /// </summary>
        private DBCon()
        {
            lock (_setConnections)
            {
                if (!_fEnabled)
                    return;

                _setConnections.Add(this);
            }

            _con = new OleDbConnection(_strConnection);
            _con.Open();
        }

        public void Close()
        {
                Dispose();
        }

        /// <summary>
        /// A reusable connection is parked back in the thread slot and stays open. It is closed
        /// only by ReuseContext.Dispose or by Shutdown.
        /// </summary>
        public void Dispose()
        {
            if (_fReuse)
            {
                _conThread = this;
                return;
            }

            InternalClose();
        }

        /// <summary>
        /// Clears _con before closing, so a second call finds null. The empty catch absorbs both
        /// close failures and that null. The object is removed from the tracking set either way.
        /// </summary>
        private void InternalClose()
        {
            OleDbConnection con = _con;
            _con = null;
            try
            {
                con.Close();
            }
            catch
            {
            }

            lock(_setConnections)
            {
                _setConnections.Remove(this);
            }
        }
    #endregion

        /// <summary>
        /// Inside a reuse context this returns the thread's parked connection and clears the slot
        /// until it is disposed. A nested GetConnection on the same thread therefore gets a new,
        /// separate connection. Outside a context it opens a new one.
        /// </summary>
        public static DBCon GetConnection()
        {
            DBCon con = _conThread;

            if (con != null)
            {
                _conThread = null;
                return con;
            }

            return new DBCon();
        }

        /// <summary>
        /// Only one reuse context per thread is supported: if the slot already holds a connection,
        /// this throws. The returned object must be disposed on the same thread, because the slot
        /// is thread-static.
        /// </summary>
        public static IDisposable GetReuseContext()
        {
            if (_conThread != null)
                throw new NotImplementedException();

            _conThread = new DBCon(true);

            return new ReuseContext();
        }

        /// <summary>
        /// Takes the parked connection from the slot and really closes it. It expects the
        /// connection to have been returned by Dispose first, otherwise the slot is null at this
        /// point.
        /// </summary>
        private class ReuseContext : IDisposable
        {
            public void Dispose()
            {
                DBCon con = _conThread;
                _conThread = null;
                con.InternalClose();
            }
        };

        /// <summary>
        /// One-shot helpers: each gets a connection, runs one command, and disposes the connection.
        /// Inside a reuse context that dispose only returns the connection to the thread.
        /// </summary>
        public static void ExecuteNonQuery(string strCmd)
        {
            using(DBCon dbcon = GetConnection())
            {
                dbcon.ExecNonQuery(strCmd);
            }
        }

        public static void ExecuteNonQuery(string strCmd, params object [] rgParams)
        {
            using(DBCon dbcon = GetConnection())
            {
                dbcon.ExecNonQuery(strCmd, rgParams);
            }
        }

        public static object ExecuteScalar(string strCmd)
        {
            using(DBCon dbcon = GetConnection())
            {
                return dbcon.ExecScalar(strCmd);
            }
        }

        public static object ExecuteScalar(string strCmd, params object[] rgParams)
        {
            using(DBCon dbcon = GetConnection())
            {
                return dbcon.ExecScalar(strCmd, rgParams);
            }
        }

        /// <summary>
        /// The reader works through this object's connection, so it must be fully read before the
        /// DBCon is disposed.
        /// </summary>
        public OleDbDataReader ExecReader(string strCmd)
        {
            using(OleDbCommand cc = GetCommand(strCmd))
            {
                return cc.ExecuteReader();
            }
        }

        public OleDbDataReader ExecReader(string strCmd, params object [] rgParams)
        {
            using(OleDbCommand cc = GetCommand(strCmd, rgParams))
            {
                return cc.ExecuteReader();
            }
        }

        public object ExecScalar(string strCmd)
        {
            using (OleDbCommand cc = GetCommand(strCmd))
            {
                return cc.ExecuteScalar();
            }
        }

        public object ExecScalar(string strCmd, object[] rgParams)
        {
            using (OleDbCommand cc = GetCommand(strCmd, rgParams))
            {
                return cc.ExecuteScalar();
            }
        }

        public void ExecNonQuery(string strCmd)
        {
            try
            {
                using(OleDbCommand cc = GetCommand(strCmd))
                {
                    cc.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public void ExecNonQuery(string strCmd, params object [] rgParams)
        {
            using (OleDbCommand cc = GetCommand(strCmd, rgParams))
            {
                cc.ExecuteNonQuery();
            }
        }

        public OleDbCommand GetCommand(string strCmd)
        {
            return new OleDbCommand(strCmd, _con);
        }

        /// <summary>
        /// OleDb binds parameters by position, so rgParams must follow the order of the '?' markers
        /// in strCmd. Each value is added unnamed. For example, ("UPDATE t SET a = ? WHERE b = ?",
        /// 5, "x") binds an Integer and then a VarWChar.
        /// </summary>
        public OleDbCommand GetCommand(string strCmd, object [] rgParams)
        {
            OleDbCommand cc = GetCommand(strCmd);

            if (rgParams != null)
            {
                foreach(object obj in rgParams)
                {
                    // A null value is bound as DBNull, which lets a statement write SQL NULL.
                    if (obj == null)
                    {
                        cc.Parameters.Add((string) null, DBNull.Value);
                        continue;
                    }

                    object objType = obj;
                    OleDbType rgType;

                    if (objType is int)
                    {
                        rgType = OleDbType.Integer;
                    }
                    else if (objType is string)
                    {
                        rgType = OleDbType.VarWChar;
                    }
                    else if (objType is Guid)
                    {
                        rgType = OleDbType.Guid;
                    }
                    else if (objType is DateTime)
                    {
                        rgType = OleDbType.Date;
                    }
                    else if (objType is ItemTypes)
                    {
                        rgType = OleDbType.Integer;
                    }
                    else if (objType is ItemIDValue)
                    {
                        rgType = OleDbType.Integer;
                        objType = (int) objType;
                    }
                    else if (objType is ItemLID)
                    {
                        rgType = OleDbType.Integer;
                        objType = (int) ((ItemLID) objType).ID;
                    }
                    else
                    {
                        // Any other CLR type, such as long, bool or double, is rejected rather
                        // than guessed.
                        throw new NotImplementedException();
                    }

                    cc.Parameters.Add((string) null, rgType).Value = objType;
                }
            }

            return cc;
        }

        public OleDbConnection Con
        {
            get {return _con;}
        }

        private static string GetCS(string strFileName)
        {
            return GetCS(strFileName, false);
        }

        /// <summary>
        /// Both overloads produce the same Jet 4.0 OLE DB connection string for the given file. The
        /// fCreate argument does not change the result.
        /// </summary>
        private static string GetCS(string strFileName, bool fCreate)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=0;");

            sb.Append("Data Source=");
            sb.Append(strFileName);

            return sb.ToString();
        }

        /// <summary>
        /// Returns true when the existing file passed the tests, and false when a new database had
        /// to be created. Recovery runs in order: restore from .bak if only the backup exists, then
        /// test the file (repairing first if dirty), then repair and retest, then swap in the
        /// backup and retest, and finally delete and recreate.
        /// </summary>
        public static bool EnsureDatabase(string strPath)
        {
            _strFileName = Path.Combine(strPath, "Priteren.MDB");
            _strConnection = GetCS(_strFileName);
            _fEnabled = true;

            string strDirtyPath = _strFileName + _strExtDirty;
            // The marker is written at the end of every call and deleted only by a successful
            // Repair. If it is still present now, the previous session ended without a successful
            // compaction.
            bool fDirty = File.Exists(strDirtyPath);

            try
            {
                string strBakPath = _strFileName + _strExtBak;

                if (! File.Exists(_strFileName) && File.Exists(strBakPath))
                {
                    // There's a backup file, but no actual DB.  Make the backup file the DB.
                    try
                    {
                        File.Move(strBakPath, _strFileName);
                    }
                    catch
                    {
                    }
                }

                if (File.Exists(_strFileName))
                {
                    // Assume here that the mdb file is valid.  If its invalid, then it will be
                    // repaired, replaced by the backup, or deleted and recreated.
                    try
                    {
                        // TestNonEmpty is part of validation, so a file that opens but has no rows
                        // in tblItems counts as invalid and goes on to the recovery steps below.
                        if (fDirty)
                            Repair();

                        TestDatabase();
                        TestNonEmpty();

                        return true;
                    }
                    catch (Exception e)
                    {
                        // There is a mdb file but its invalid.

                        if (! fDirty)
                        {
                            // The mdb file wasn't repaired yet, so try repairing it first.
                            try
                            {
                                Repair();
                                TestDatabase();
                                TestNonEmpty();

                                return true;
                            }
                            catch (Exception e2)
                            {
                            }
                        }

                        if (File.Exists(strBakPath))
                        {
                            try
                            {
                                // The failed file is deleted before the backup takes its name,
                                // because File.Move does not overwrite.
                                File.Delete(_strFileName);
                                File.Move(strBakPath, _strFileName);

                                Repair();
                                TestDatabase();
                                TestNonEmpty();

                                return true;
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // There is no mdb file, or its bogus.  Recreate it.
                File.Delete(_strFileName);

                CreateAndInitializeDatabase();
                return false;
            }
            finally
            {
                // The marker is recreated on every exit path, including exceptions, so the file is
                // compacted at the next startup unless Shutdown's Repair removes the marker first.
                File.Create(strDirtyPath).Close();
            }
        }

        /// <summary>
        /// Needs connections enabled and _strFileName set, which EnsureDatabase does before calling
        /// it. The final TestDatabase checks that the freshly built schema works.
        /// </summary>
        private static void CreateAndInitializeDatabase()
        {
            CreateDatabase(_strFileName);
            InitializeDatabase();
            TestDatabase();
        }

        /// <summary>
        /// Uses late-bound calls on the ADOX catalog to create an empty database file. It then
        /// closes the catalog's active connection, so the file is not held open when OleDb connects
        /// to it. Both COM objects are released even if Create fails.
        /// </summary>
        private static void CreateDatabase(string strFileName)
        {
            Type typeCatalog = typeof(ADOX.CatalogClass);

            if (typeCatalog == null)
                throw new InvalidOperationException();

            object objCatalog = Activator.CreateInstance(typeCatalog);

            try
            {
                string strCS = GetCS(strFileName, true);

                typeCatalog.InvokeMember("Create",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, objCatalog, new object[] {strCS});

                object objCC = typeCatalog.InvokeMember("ActiveConnection",
                                                        System.Reflection.BindingFlags.GetProperty,
                                                        null, objCatalog, null);

                try
                {
                    objCC.GetType().InvokeMember("Close",
                                                    System.Reflection.BindingFlags.InvokeMethod,
                                                    null, objCC, null);
                }
                finally
                {
                    if (Marshal.IsComObject(objCC)) Marshal.ReleaseComObject(objCC);
                }
            }
            finally
            {
                if (Marshal.IsComObject(objCatalog)) Marshal.ReleaseComObject(objCatalog);
            }
        }

        /// <summary>
        /// Builds the schema on one connection, with views created after the tables.
        /// </summary>
        private static void InitializeDatabase()
        {
            using (DBCon dbcon = GetConnection())
            {
                ItemTypeCollection.CreateTables(dbcon);

                ItemTypeCollection.CreateViews(dbcon);

                PublicMembership.CreateTable(dbcon);

                FileRootHash.CreateTable(dbcon);
            }
        }

        /// <summary>
        /// Runs the table and view checks, then exercises the views with a real computation that
        /// also writes results. The temporary table names come from "N"-formatted GUIDs, which are
        /// 32 hex digits with no hyphens, so they are valid unquoted identifiers and each run gets
        /// unique ones.
        /// </summary>
        private static void TestDatabase()
        {
            using (DBCon dbcon = GetConnection())
            {
                ItemTypeCollection.TestTables(dbcon);
                ItemTypeCollection.TestViews(dbcon);

                string strTableName = "tblTmp_"+Guid.NewGuid().ToString("N");
                string strModName = "tblTmp_"+Guid.NewGuid().ToString("N");

                dbcon.ExecNonQuery("CREATE TABLE "+strTableName+" (ID INTEGER PRIMARY KEY, idRoot INTEGER)");

                try
                {
                    // Seeds the map with each vwItemGlog ID as its own root.
                    dbcon.ExecNonQuery("INSERT INTO "+strTableName+" SELECT ID, ID as idRoot FROM vwItemGlog");

                    int cRow = 0;

                    // Repeatedly adds entries whose parent is already mapped, giving each entry
                    // its parent's root, until a pass adds no rows. Trace with glog 1, entry 2
                    // (parent 1) and entry 3 (parent 2): the counts go 2, 3, 3, and the loop stops
                    // when 3 equals the previous 3.
                    while (true)
                    {
                        dbcon.ExecNonQuery("INSERT INTO "+strTableName+
                            " SELECT vs.ID AS ID, t2.idRoot AS idRoot"+
                            " FROM vwItemGlogEntry vs, "+strTableName+" t2"+
                            " WHERE vs.idParent = t2.ID"+
                            " AND vs.ID NOT IN (SELECT ID FROM "+strTableName+")");

                        int cRowNew = (int) dbcon.ExecScalar("SELECT COUNT (*) FROM "+strTableName);

                        if (cRowNew == cRow)
                            break;

                        cRow = cRowNew;
                    }

                    // For each root and author, stores the highest cMod among the mapped entries.
                    dbcon.ExecNonQuery("SELECT t1.idRoot, t2.idAuthor, MAX (t2.cMod) AS cMaxMod"+
                            " INTO "+strModName+
                            " FROM "+strTableName+" t1, vwItemGlogEntry t2"+
                            " WHERE t1.ID = t2.ID GROUP by t1.idRoot, t2.idAuthor");

                    try
                    {
                        // Writes those maxima into vwGlogModCount, matched on parent and author.
                        // Both temporary tables are dropped in finally blocks, innermost first.
                        dbcon.ExecNonQuery("UPDATE vwGlogModCount t1"+
                            " INNER JOIN "+strModName+" t2 ON t1.idParent = t2.idRoot AND t1.idAuthor = t2.idAuthor"+
                            " SET t1.cMod = t2.cMaxMod");
                    }
                    finally
                    {
                        dbcon.ExecNonQuery("DROP TABLE "+strModName);
                    }
                }
                finally
                {
                    dbcon.ExecNonQuery("DROP TABLE "+strTableName);
                }
            }
        }

        /// <summary>
        /// An empty tblItems throws, which EnsureDatabase treats the same as a corrupt file.
        /// </summary>
        private static void TestNonEmpty()
        {
            int cRow = (int) ExecuteScalar("SELECT COUNT (*) FROM tblItems");

            if (cRow == 0)
                throw new NotSupportedException();
        }

        /// <summary>
        /// Migrates the schema in fixed order. New tables are filled, and references are remapped
        /// from old GUID targets to new IDs by joining through oldID, for both item and folder
        /// references. The old tables are then dropped and the new ones are renamed through an ADOX
        /// catalog. Finally indexes and views are rebuilt and the data is fixed up. Any failure
        /// propagates.
        /// </summary>
        public static void UpgradeTo3Int()
        {
            try
            {
                using(DBCon dbcon = GetConnection())
                {
                    ItemTypeCollection.DropNewTables(dbcon);
                    ItemTypeCollection.Create3IntTables(dbcon);

                    dbcon.ExecNonQuery("UPDATE ((new_tblItems t1 INNER JOIN tblItemReference ON t1.oldID = tblItemReference.idTargetGUID) INNER JOIN new_tblItems t2 ON t2.oldID = tblItemReference.ID) INNER JOIN new_tblItemReference ON new_tblItemReference.ID = t2.ID SET new_tblItemReference.idTargetLUID = t1.ID");
                    dbcon.ExecNonQuery("UPDATE ((new_tblItems t1 INNER JOIN tblFolderReference ON t1.oldID = tblFolderReference.idTargetGUID) INNER JOIN new_tblItems t2 ON t2.oldID = tblFolderReference.ID) INNER JOIN new_tblItemReference ON new_tblItemReference.ID = t2.ID SET new_tblItemReference.idTargetLUID = t1.ID");

                    ItemTypeCollection.DropOldTables(dbcon);
                }

                ADOX._Catalog cat = new ADOX.CatalogClass();
                cat.let_ActiveConnection(GetCS(_strFileName));

                try
                {
                    ItemTypeCollection.Rename3IntTables(cat);
                }
                finally
                {
                    // Clearing ActiveConnection releases the catalog's hold on the file before the
                    // next OleDb connection opens it.
                    cat.ActiveConnection = null;
                }

                using(DBCon dbcon = GetConnection())
                {
                    ItemTypeCollection.Create3IntIndexes(dbcon);
                    ItemTypeCollection.CreateViews(dbcon);
                    dbcon.ExecNonQuery("ALTER TABLE tblItems DROP COLUMN oldID");
                    // References whose target owner is not a known user get a target of 0, which
                    // the cMod query below excludes.
                    dbcon.ExecNonQuery("UPDATE tblItemReference SET idTargetLUID = 0 WHERE idTargetOwner NOT IN (SELECT idUser FROM tblItemUser)");

                    // Sets every glog and every qualifying entry to the current maximum cMod plus
                    // one. For example, a maximum of 7 writes 8. Any failure here, including MAX
                    // returning DBNull on an empty table, which breaks the int cast, is ignored.
                    try
                    {
                        int cMod = (int) dbcon.ExecScalar("SELECT MAX (cMod) FROM tblItemGlog");


                        dbcon.ExecNonQuery("UPDATE tblItemGlog SET cMod = ?",cMod+1);
                        dbcon.ExecNonQuery("UPDATE tblItemGlogEntry SET cMod = ? WHERE idAuthor IN (SELECT idUser FROM tblItemUser) AND ID IN (SELECT idParent FROM vwItemReference WHERE idTargetLUID <> 0)", cMod+1);
                    }
                    catch (Exception e)
                    {
                        // it may not exist
                    }

                    // Files of the shared-file type whose names end in a listed video extension
                    // are recorded in tblItemFileVideo. The next statement retypes exactly those
                    // items as shared video files.
                    dbcon.ExecNonQuery("INSERT INTO tblItemFileVideo SELECT ID FROM vwItemFile WHERE nType="+
                        ((int) SharedFile.AdapterInstance.TypeValue)+" AND "+
                        " (strFileName LIKE '%.wmv' "+
                        " OR strFileName LIKE '%.avi'"+
                        " OR strFileName LIKE '%.mov'"+
                        " OR strFileName LIKE '%.qt'"+
                        " OR strFileName LIKE '%.rmv'"+
                        " OR strFileName LIKE '%.mpeg'"+
                        " OR strFileName LIKE '%.mpg'"+
                        " OR strFileName LIKE '%.rv'"+
                        " OR strFileName LIKE '%.mp4'"+
                        " OR strFileName LIKE '%.divx'"+
                        " OR strFileName LIKE '%.asf'"+
                        " OR strFileName LIKE '%.asx'"+
                        " )");

                    dbcon.ExecNonQuery("UPDATE tblItems SET nType="+ ((int) SharedVideoFile.AdapterInstance.TypeValue)+
                        " WHERE ID IN (SELECT ID FROM tblItemFileVideo)");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes only the main file. The backup and dirty marker are left alone. Returns false if
        /// EnsureDatabase never set a path or if the delete throws.
        /// </summary>
        public static bool RemoveDatabase()
        {
            if (_strFileName == null)
                return false;

            try
            {
                if (File.Exists(_strFileName))
                {
                    File.Delete(_strFileName);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes duplicate reference items, keeping the lowest ID in each group with the same
        /// parent, owner, group and target. It opens a raw OleDbConnection because Shutdown has
        /// already disabled DBCon creation. Errors are ignored.
        /// </summary>
        private static void Clean()
        {
            try
            {
                using(OleDbConnection con = new OleDbConnection(_strConnection))
                {
                    con.Open();
                    using(OleDbCommand cmd = new OleDbCommand("DELETE FROM tblItems WHERE ID IN (SELECT ID FROM tblItemReference WHERE ID NOT IN (select MIN(id) FROM vwItemReference GROUP BY idParent, idTargetOwner, idTargetGroup, idTargetLUID))", con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Blocks new connections first, so the set can only shrink, then lowers this thread's
        /// priority while it polls every 100 ms, for up to 10 seconds, for the set to empty.
        /// Leftover connections are closed over a copy, because Close removes entries from the set.
        /// Cleaning and compacting follow, and the original priority is restored even if they
        /// throw.
        /// </summary>
        public static void Shutdown()
        {
            _fEnabled = false;

            Thread thrd = Thread.CurrentThread;

            ThreadPriority pri = thrd.Priority;

            try
            {
                thrd.Priority = ThreadPriority.Lowest;

                DateTime dtStart = DateTime.Now;
                DateTime dtEnd = dtStart.AddSeconds(10);

                while (DateTime.Now < dtEnd && _setConnections.Count != 0)
                {
                    Thread.Sleep(100);
                }

                lock(_setConnections)
                {
                    foreach (DBCon dbcon in new System.Collections.ArrayList(_setConnections))
                    {
                        dbcon.Close();
                    }

                    _setConnections.Clear();
                }

                Clean();
                Repair();
            }
            finally
            {
                thrd.Priority = pri;
            }
        }

        /// <summary>
        /// Compacts the file into ".tmp", then swaps it in so that the previous file becomes
        /// ".bak". Returns quietly if there is no database file. A compaction failure propagates
        /// after the COM object is released. A leftover ".tmp" from an earlier attempt is deleted
        /// first.
        /// </summary>
        private static void Repair()
        {
            string strTempFileName = _strFileName + ".tmp";

            if (File.Exists(strTempFileName))
                File.Delete(strTempFileName);

            if (! File.Exists(_strFileName))
                return;

            Type typeJro = typeof(JRO.JetEngine);
            object objJro = Activator.CreateInstance(typeJro);

            try
            {
                typeJro.InvokeMember("CompactDatabase",
                                System.Reflection.BindingFlags.InvokeMethod,
                                null, objJro, new object[] {GetCS(_strFileName), GetCS(strTempFileName)});

                // The dirty marker is removed once compaction succeeds, before the file swap is
                // attempted.
                string strCorruptPath = _strFileName + _strExtDirty;

                if (File.Exists(strCorruptPath))
                    File.Delete(strCorruptPath);

                // If any step of the swap fails, the original file keeps its place and the
                // compacted copy stays in ".tmp" until the next Repair deletes it.
                try
                {
                    string strBakFileName = _strFileName + _strExtBak;

                    if (File.Exists(strBakFileName))
                        File.Delete(strBakFileName);

                    File.Move(_strFileName, strBakFileName);

                    try
                    {
                        File.Move(strTempFileName, _strFileName);
                    }
                    catch
                    {
                        // Its necessary to put the file back
                        File.Move(strBakFileName, _strFileName);
                    }
                }
                catch
                {
                    // We were unable to save the original version of the file.
                }

            }
            finally
            {
                if (Marshal.IsComObject(objJro)) Marshal.ReleaseComObject(objJro);
            }
        }


        /// <summary>
        /// Returns true only if the registered component's file version is at least 2.60.6526 and a
        /// scratch database can be created and queried. For example, 2.53 fails, 2.60.6000 fails,
        /// and 2.61 or any 3.x passes the version step. A missing registry key throws and is caught
        /// by the outer catch, which returns false.
        /// </summary>
        public static bool HasRequiredMDAC()
        {
            try
            {
                using(RegistryKey rk = Registry.ClassesRoot.OpenSubKey(
                    "CLSID\\{2206CDB2-19C1-11D1-89E0-00C04FD7A829}\\InprocServer32"))
                {
                    string strMDAC = (string) rk.GetValue("");

                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(strMDAC);

                    if (fvi.FileMajorPart < 2)
                        return false;

                    if (fvi.FileMajorPart == 2)
                    {
                        if (fvi.FileMinorPart < 60)
                            return false;

                        if (fvi.FileMinorPart == 60 && fvi.FileBuildPart < 6526)
                            return false;
                    }

                    // Do Further checks
                    string strFileName = Path.Combine(
                                            Environment.GetEnvironmentVariable("TEMP"),
                                            Guid.NewGuid().ToString()+".mdb");

                    try
                    {
                        string strCS = GetCS(strFileName);

                        CreateDatabase(strFileName);

                        using(OleDbConnection conn = new OleDbConnection(strCS))
                        {
                            conn.Open();

                            using(OleDbCommand cmd = new OleDbCommand("CREATE TABLE tblTmp (ID int)", conn))
                            {
                                cmd.ExecuteNonQuery();
                            }
                            using(OleDbCommand cmd = new OleDbCommand("CREATE VIEW vwTmp AS SELECT * FROM tblTmp t1 INNER JOIN tblTmp t2 ON t1.ID=t2.ID", conn))
                            {
                                cmd.ExecuteNonQuery();
                            }
                            using(OleDbCommand cmd = new OleDbCommand("SELECT * FROM vwTmp", conn))
                            {
                                using(OleDbDataReader dr = cmd.ExecuteReader()) {};
                            }
                        }

                        File.Delete(strFileName);
                    }
                    catch (COMException e)
                    {
                        return false;
                    }
                    catch (InvalidOperationException e)
                    {
                        return false;
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        return false;
                    }
                    catch (InvalidCastException e)
                    {
                        return false;
                    }
                    catch (System.Data.OleDb.OleDbException e)
                    {
                        return false;
                    }
                    catch (Exception e)
                    {
                    }

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    #endregion
    }
}
