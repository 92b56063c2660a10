/*
 * Bindable description of a database table: its name, schema, id column, row condition, insert and
 * update flags and priority. TableName alone skips notification when the value is unchanged, the
 * other backing-field setters always notify, and SchemaName and IdColumn never notify.
 */
using ClientUpdator.Models;

namespace ClientUpdator.Models
{
    public class SoftwareSysTables : ModelBase
    {
        private string _tableName;
        public string TableName
        {
            get { return _tableName; }
            set 
            {
                // String == compares ordinally, so a difference only in letter case still counts
                // as a change and notifies.
                if (value == _tableName)
                    return;

                _tableName = value; 
                RaisePropertyChanged("TableName");
            }
        }
        private string _condition;

        public string Condition
        {
            get { return _condition; }
            set { _condition = value; 
                RaisePropertyChanged("Condition");
            }
        }

        private bool _insertEnabled;

        public bool InsertEnabled
        {
            get { return _insertEnabled; }
            set { _insertEnabled = value; 
                RaisePropertyChanged("InsertEnabled");
            }
        }

        private bool _updateEnabled;

        public bool UpdateEnabled
        {
            get { return _updateEnabled; }
            set { _updateEnabled = value; 
                RaisePropertyChanged("UpdateEnabled");
            }
        }


        private int _tablePriority;

        public int TablePriority
        {
            get { return _tablePriority; }
            set { _tablePriority = value; 
                RaisePropertyChanged("TablePriority");
            }
        }
        /// <summary>
        /// Auto-properties, so setting the schema or id column raises no PropertyChanged.
        /// </summary>
        public string SchemaName { get; set; }
        public string IdColumn { get; set; }


    }
}
