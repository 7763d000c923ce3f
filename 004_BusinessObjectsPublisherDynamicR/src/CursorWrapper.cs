/*
 * Adapts an ISCRCursor to give callers scrollable positioning with distinct before-first and
 * after-last states. CreateCursorWrapper moves the cursor to its first record and records whether
 * any records exist. The wrapper still starts flagged before the first record, so the first
 * MoveNext only clears that flag and reports the record already under the cursor. A failed move
 * past either end sets the matching flag, and the next move the other way re-enters through
 * MoveFirst or MoveLast. While a flag is set or no records exist, CurrentRecord gives null and
 * CurrentRecordNumber gives -1.
 */
using CrystalDecisions.ReportAppServer.DataDefModel;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
    /// <summary>
    /// Wraps the ISCRCursor so that the ResultSet is scrollable.
    /// </summary>
    public class CursorWrapper: ISCRCursor
    {
    
        private ISCRCursor cursor; 
        /// <summary>
        /// True from construction until a move lands on a record. Set again when MovePrevious
        /// fails.
        /// </summary>
        private bool beforeFirst;
        /// <summary>
        /// Set when MoveNext fails or when MoveTo passes a known last index. Cleared by any
        /// MoveFirst or MoveLast that runs.
        /// </summary>
        private bool afterLast;
        /// <summary>
        /// Fixed at creation. When false, every Move method does nothing and the position never
        /// becomes valid.
        /// </summary>
        private bool hasRecords;

        /// <summary>
        /// Constructs a CursorWrapper with the given cursor.
        /// </summary>
        /// <param name="cursor">The cursor to be wrapped.</param>
        /// <param name="hasRecords">Whether the cursor has records; if so, the cursor will have been moved to the first record.</param>
        private CursorWrapper(ISCRCursor cursor, bool hasRecords)
        {
            this.cursor = cursor;
            this.hasRecords = hasRecords;
            beforeFirst = true;
            afterLast = false;
        }

        /// <summary>
        /// This factory is the only way to build a wrapper, because the constructor is private.
        /// Calling MoveFirst here both tests for records through IsEOF and leaves the cursor on the
        /// first record, ready for the first MoveNext.
        /// </summary>
        public static CursorWrapper CreateCursorWrapper(ISCRCursor cursor)
        {
            cursor.MoveFirst();
            bool hasRecords = !cursor.IsEOF;
            return new CursorWrapper(cursor, hasRecords);
        }


        /// <summary>
        /// AddNew and Delete go straight to the wrapped cursor and leave the position flags and
        /// hasRecords untouched.
        /// </summary>
        public void AddNew()
        {
            if (cursor != null)
                cursor.AddNew();
        }

        public void Delete()
        {
            if (cursor != null)
                cursor.Delete();
        }

        /// <summary>
        /// A position counts only when both flags are clear and records exist.
        /// </summary>
        private bool IsCurrentPositionValid
        {
            get
            {
                return !beforeFirst
                        && !afterLast
                        && hasRecords;
            }
        }

        public bool IsAfterLast
        {
            get
            {
                return afterLast;
            }
        }

        public bool IsBeforeFirst
        {
            get
            {
                return beforeFirst;
            }
        }

        public bool HasRecords
        {
            get
            {
                return hasRecords;
            }
        }

        #region ISCRCursor implementation
        public Record CurrentRecord
        {
            get
            {
                return (cursor != null && IsCurrentPositionValid ? cursor.CurrentRecord : null);
            }
        }

        public int CurrentRecordNumber
        {
            get
            {
                return (cursor != null && IsCurrentPositionValid ? cursor.CurrentRecordNumber : -1);
            }
        }

        /// <summary>
        /// With no cursor, these properties report a known total of zero and end-of-file.
        /// </summary>
        public bool IsTotalRecordKnown
        {
            get
            {
                return (cursor != null ? cursor.IsTotalRecordKnown : true);
            }
        }

        public int RecordCount
        {
            get
            {
                return (cursor != null ? cursor.RecordCount : 0);
            }
        }

        /// <summary>
        /// Reads the wrapped cursor, not afterLast. Just after creation with records, IsEOF is
        /// false while IsBeforeFirst is true.
        /// </summary>
        public bool IsEOF
        {
            get
            {
                return (cursor != null ? cursor.IsEOF : true);
            }
        }

        public void MoveFirst()
        {
            if (hasRecords)
            {
                cursor.MoveFirst();
                FlagInRange();
            }
        }

        /// <summary>
        /// Clears both edge flags so that the position becomes valid once records exist.
        /// </summary>
        private void FlagInRange()
        {
            if (beforeFirst)
                beforeFirst = false;
            if (afterLast)
                afterLast = false;
        }

        public void MoveLast()
        {
            if (hasRecords)
            {
                cursor.MoveLast();
                FlagInRange();
            }
        }

        /// <summary>
        /// From before-first, the cursor already sits on the first record, so MoveFirst and a true
        /// result stand in for a step. Otherwise, a failed step marks after-last, and later calls
        /// return false without touching the cursor.
        /// </summary>
        public bool MoveNext()
        {
            if (hasRecords && !afterLast)
            {
                if (beforeFirst)
                {
                    MoveFirst();
                    return true;
                }
                else
                {
                    bool moveWasSuccessful = cursor.MoveNext();
                    if (!moveWasSuccessful)
                        afterLast = true;
                    return moveWasSuccessful;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors MoveNext: from after-last it re-enters on the last record, and a failed step
        /// back marks before-first.
        /// </summary>
        public bool MovePrevious()
        {
            if (hasRecords && !beforeFirst)
            {
                if (afterLast)
                {
                    MoveLast();
                    return true;
                }
                else
                {
                    bool moveWasSuccessful = cursor.MovePrevious();
                    if (!moveWasSuccessful)
                        beforeFirst = true;
                    return moveWasSuccessful;
                }
            }
            return false;
        }

        public void MoveTo(int index, int reserved)
        {
            if (hasRecords)
            {
                if (index < 0)
                {
                    MoveFirst();
                    MovePrevious();
                }

                // From an edge position, the cursor is first put back on the first record and both
                // flags are cleared before the underlying MoveTo.
                if (beforeFirst || afterLast)
                    MoveFirst();

                cursor.MoveTo(index, reserved);

                // Treats index as 0-based: with RecordCount 5, lastIndex is 4, and index 5 sets
                // afterLast. When the total is unknown, no flag is set.
                if (IsTotalRecordKnown)
                {
                    int lastIndex = RecordCount-1;
                    if (index > lastIndex)
                        afterLast = true;
                }            
            }
        }

        /// <summary>
        /// The reserved members do nothing and only complete the ISCRCursor implementation.
        /// </summary>
        public void reserved1()
        {
        }

        public void reserved2()
        {
        }

        public void reserved3()
        {
        }

        public void reserved4()
        {
        }

        public void reserved5()
        {
        }

        public void reserved6()
        {
        }

        
        public void reserved7()
        {
        }

        public void reserved8()
        {
        }

        public void reserved9()
        {
        }

        public void reserved10()
        {
        }
        #endregion
    }    

}
