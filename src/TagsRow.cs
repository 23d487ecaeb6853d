/*
 * Gives typed read and write access to one row of the Tags table, with one property per column.
 * The row also holds three description strings that live on the row object outside the table's
 * columns. Each property reaches its column through the TagsDataTable captured at construction.
 * String getters turn a stored DBNull into a StrongTypingException, so callers check the matching
 * Is...Null method before reading. The Set...Null methods store DBNull.
 */
using System;

namespace ZentaRa {

    /// <summary>
    ///Represents strongly named DataRow class.
    ///</summary>
    public class TagsRow : global::System.Data.DataRow {
        /// <summary>
        /// These are plain fields, not columns: they start empty and are not part of ItemArray or
        /// of the values stored in the table.
        /// </summary>
        public string MZoneDescription="";
        public string MAreaDescription="";
        public string MRegionDescription="";
        
        /// <summary>
        /// Cached so that each property reaches its DataColumn directly instead of looking the
        /// column up by name.
        /// </summary>
        private TagsDataTable tableTags;
        
        /// <summary>
        /// Rows are built through TagsDataTable.NewRowFromBuilder, and the cast assumes the row's
        /// table is a TagsDataTable.
        /// </summary>
        internal TagsRow(global::System.Data.DataRowBuilder rb) : 
                base(rb) {
            this.tableTags = ((TagsDataTable)(this.Table));
        }
        
        /// <summary>
        /// The getter has no DBNull handling because the column disallows DBNull. The column is
        /// also auto-incremented and marked read-only, so writes through this setter are subject to
        /// that flag.
        /// </summary>
        public int TAGID {
            get {
                return ((int)(this[this.tableTags.TAGIDColumn]));
            }
            set {
                this[this.tableTags.TAGIDColumn] = value;
            }
        }
        
        /// <summary>
        /// Casting a stored DBNull to string throws InvalidCastException, which is rethrown as
        /// StrongTypingException with the original kept as the inner exception. The setter is bound
        /// by the column's 26-character limit, so a longer value throws.
        /// </summary>
        public string ComponentName {
            get {
                try {
                    return ((string)(this[this.tableTags.ComponentNameColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'ComponentName\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.ComponentNameColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern as ComponentName, with a 20-character limit on writes.
        /// </summary>
        public string VarName {
            get {
                try {
                    return ((string)(this[this.tableTags.VarNameColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'VarName\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.VarNameColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern, with a 10-character limit on writes.
        /// </summary>
        public string Point {
            get {
                try {
                    return ((string)(this[this.tableTags.PointColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'Point\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.PointColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern, with a 5-character limit on writes.
        /// </summary>
        public string MType {
            get {
                try {
                    return ((string)(this[this.tableTags.MTypeColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'MType\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.MTypeColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern, with a 4-character limit; for example, assigning a
        /// 5-character string throws.
        /// </summary>
        public string MArea {
            get {
                try {
                    return ((string)(this[this.tableTags.MAreaColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'MArea\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.MAreaColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern, with a 4-character limit on writes.
        /// </summary>
        public string MZone {
            get {
                try {
                    return ((string)(this[this.tableTags.MZoneColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'MZone\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.MZoneColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern, with a 25-character limit on writes.
        /// </summary>
        public string ElementID {
            get {
                try {
                    return ((string)(this[this.tableTags.ElementIDColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'ElementID\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.ElementIDColumn] = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern, with a 4-character limit on writes.
        /// </summary>
        public string MRegion {
            get {
                try {
                    return ((string)(this[this.tableTags.MRegionColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'MRegion\' in table \'Tags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableTags.MRegionColumn] = value;
            }
        }
        
        /// <summary>
        /// Returns true when the stored value is DBNull; checking this first avoids the exception
        /// from the ComponentName getter.
        /// </summary>
        public bool IsComponentNameNull() {
            return this.IsNull(this.tableTags.ComponentNameColumn);
        }
        
        /// <summary>
        /// Convert.DBNull is DBNull.Value, so afterwards IsComponentNameNull returns true and the
        /// ComponentName getter throws.
        /// </summary>
        public void SetComponentNameNull() {
            this[this.tableTags.ComponentNameColumn] = global::System.Convert.DBNull;
        }
        
        /// <summary>
        /// Check this before reading VarName to avoid the StrongTypingException.
        /// </summary>
        public bool IsVarNameNull() {
            return this.IsNull(this.tableTags.VarNameColumn);
        }
        
        public void SetVarNameNull() {
            this[this.tableTags.VarNameColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsPointNull() {
            return this.IsNull(this.tableTags.PointColumn);
        }
        
        /// <summary>
        /// After this call IsPointNull returns true until a string is stored again.
        /// </summary>
        public void SetPointNull() {
            this[this.tableTags.PointColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsMTypeNull() {
            return this.IsNull(this.tableTags.MTypeColumn);
        }
        
        public void SetMTypeNull() {
            this[this.tableTags.MTypeColumn] = global::System.Convert.DBNull;
        }
        
        /// <summary>
        /// Check this before reading MArea to avoid the StrongTypingException.
        /// </summary>
        public bool IsMAreaNull() {
            return this.IsNull(this.tableTags.MAreaColumn);
        }
        
        public void SetMAreaNull() {
            this[this.tableTags.MAreaColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsMZoneNull() {
            return this.IsNull(this.tableTags.MZoneColumn);
        }
        
        public void SetMZoneNull() {
            this[this.tableTags.MZoneColumn] = global::System.Convert.DBNull;
        }
        
        /// <summary>
        /// Check this before reading ElementID to avoid the StrongTypingException.
        /// </summary>
        public bool IsElementIDNull() {
            return this.IsNull(this.tableTags.ElementIDColumn);
        }
        
        public void SetElementIDNull() {
            this[this.tableTags.ElementIDColumn] = global::System.Convert.DBNull;
        }
        
        /// <summary>
        /// Check this before reading MRegion to avoid the StrongTypingException.
        /// </summary>
        public bool IsMRegionNull() {
            return this.IsNull(this.tableTags.MRegionColumn);
        }
        
        /// <summary>
        /// After this call IsMRegionNull returns true and the MRegion getter throws until a string
        /// is stored again.
        /// </summary>
        public void SetMRegionNull() {
            this[this.tableTags.MRegionColumn] = global::System.Convert.DBNull;
        }
    }
}
