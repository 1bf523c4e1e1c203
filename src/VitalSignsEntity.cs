/*
 * Carries one vital-signs record with visit, chart, bed and department codes, temperature, pulse,
 * respiration, up to four blood-pressure pairs, intake and output, body measures, the
 * OtherName/Other fields and update audit fields. Each value sits in a private field behind a
 * virtual get/set property that does no checks. Numeric and date readings use nullable types, so a
 * missing reading stays null rather than zero. When DTExtension.List<T> fills this class, column
 * names must match these property names exactly, including case.
 */
using System;

namespace IxviTra.Adapter.BizComponent.RAS
{
    /// <summary>
    /// 病生命徵象,VITAL_SIGNS,
    /// </summary>
    [Serializable]
    public class VitalSignsEntity
    {
        #region Declaration
        /// <summary>
        /// The identifier and visit number are free strings, and nothing here checks their format
        /// or uniqueness.
        /// </summary>
        private string _vitalsignsid;
        private string _visitno;
        /// <summary>
        /// Numeric codes such as type and infant flag are nullable ints, so an unset value (null)
        /// is distinct from 0.
        /// </summary>
        private int? _type;
        private DateTime? _takedatetime;
        private string _taketimepoint;
        private string _chartno;
        private int? _infantflag;
        private string _departno;
        private string _divno;
        private string _bedno;
        private int? _temperaturetype;
        /// <summary>
        /// Readings use decimal?, so values keep exact decimal digits. A DataTable column that
        /// fills them must supply decimals, because reflection will not turn a boxed int or double
        /// into a decimal?.
        /// </summary>
        private decimal? _temperature;
        private decimal? _tempaftercooling;
        private decimal? _pulse;
        private decimal? _respiration;
        private decimal? _tempmax;
        private decimal? _tempmaxaftercooling;
        private decimal? _heartrate;
        private string _event;
        private string _eventremark;
        private string _urine;
        private string _stool;
        /// <summary>
        /// The four systolic/diastolic pairs are independent fields: the first pair has no suffix
        /// and the others end in 2 to 4. Nothing requires a later pair to be filled only after an
        /// earlier one.
        /// </summary>
        private decimal? _systolic;
        private decimal? _diastolic;
        private decimal? _systolic2;
        private decimal? _diastolic2;
        private decimal? _systolic3;
        private decimal? _diastolic3;
        private decimal? _systolic4;
        private decimal? _diastolic4;
        /// <summary>
        /// Input, output, weight and height are strings, so units and parsing are left to callers.
        /// </summary>
        private string _input;
        private string _output;
        private string _weight;
        private string _height;
        /// <summary>
        /// Day counts are nullable: null means the count was not recorded, and 0 is a real count.
        /// </summary>
        private int? _hospitalizationdays;
        private int? _operationdays;
        /// <summary>
        /// The OtherName and Other fields are declared out of suffix order. Each property reads and
        /// writes only its own field, so declaration order has no effect on the values.
        /// </summary>
        private string _othername;
        private string _other;
        private string _othername2;
        private string _othername4;
        private string _other4;
        private string _other2;
        private string _othername3;
        private string _other3;
        private string _ptname;
        private string _updateuserid;
        private DateTime? _updatedate;
        /// <summary>
        /// The Current fields are stored apart from DivNo, DepartNo and BedNo, and setting one set
        /// never changes the other.
        /// </summary>
        private string _currentdivno;
        private string _currentdepartno;
        private string _currentbedno;
        private int? _lactation;
        private int? _timeofpreg;

        
        /// <summary>
        /// Virtual accessors let a derived type intercept reads and writes of any property.
        /// </summary>
        public virtual string VitalSignsID
        {
            set { _vitalsignsid = value; }
            get { return _vitalsignsid; }
        }
        public virtual string VisitNo
        {
            set { _visitno = value; }
            get { return _visitno; }
        }
        
        public virtual int? Type
        {
            set { _type = value; }
            get { return _type; }
        }
        /// <summary>
        /// 量測時間
        /// </summary>
        public virtual DateTime? takeDateTime
        {
            // The property name starts with a lowercase t, so a DataTable column must be spelled
            // takeDateTime exactly to be copied by the case-sensitive match.
            set { _takedatetime = value; }
            get { return _takedatetime; }
        }
        /// <summary>
        /// 時間點, : 1:回訪  null:即時
        /// </summary>
        public virtual string takeTimePoint
        {
            // This name also starts in lowercase, and the property is a string, so the values in
            // its summary are stored as text, for example "1", not as numbers.
            set { _taketimepoint = value; }
            get { return _taketimepoint; }
        }
        public virtual string ChartNo
        {
            set { _chartno = value; }
            get { return _chartno; }
        }
        /// <summary>
        /// 是否為新生兒
        /// </summary>
        public virtual int? InfantFlag
        {
            set { _infantflag = value; }
            get { return _infantflag; }
        }
        public virtual string DepartNo
        {
            set { _departno = value; }
            get { return _departno; }
        }
        public virtual string DivNo
        {
            set { _divno = value; }
            get { return _divno; }
        }
        public virtual string BedNo
        {
            set { _bedno = value; }
            get { return _bedno; }
        }
        /// <summary>
        /// An int? code with no enumeration here, so the meaning of its values lies with the
        /// callers.
        /// </summary>
        public virtual int? TemperatureType
        {
            set { _temperaturetype = value; }
            get { return _temperaturetype; }
        }
        /// <summary>
        /// 體溫
        /// </summary>
        public virtual decimal? Temperature
        {
            set { _temperature = value; }
            get { return _temperature; }
        }
        /// <summary>
        /// 降溫後體溫
        /// </summary>
        public virtual decimal? TempAfterCooling
        {
            set { _tempaftercooling = value; }
            get { return _tempaftercooling; }
        }
        public virtual decimal? Pulse
        {
            set { _pulse = value; }
            get { return _pulse; }
        }
        public virtual decimal? Respiration
        {
            set { _respiration = value; }
            get { return _respiration; }
        }
        public virtual decimal? TempMax
        {
            set { _tempmax = value; }
            get { return _tempmax; }
        }
        /// <summary>
        /// TempMax and TempMaxAfterCooling are separate values, and nothing keeps them consistent
        /// with Temperature or TempAfterCooling.
        /// </summary>
        public virtual decimal? TempMaxAfterCooling
        {
            set { _tempmaxaftercooling = value; }
            get { return _tempmaxaftercooling; }
        }
        public virtual decimal? HeartRate
        {
            set { _heartrate = value; }
            get { return _heartrate; }
        }
        /// <summary>
        /// Event and EventRemark are independent strings, and nothing here requires an event before
        /// a remark.
        /// </summary>
        public virtual string Event
        {
            set { _event = value; }
            get { return _event; }
        }
        public virtual string EventRemark
        {
            set { _eventremark = value; }
            get { return _eventremark; }
        }
        public virtual string Urine
        {
            set { _urine = value; }
            get { return _urine; }
        }
        public virtual string Stool
        {
            set { _stool = value; }
            get { return _stool; }
        }
        
        
        #region 血壓
        /// <summary>
        /// Systolic has no summary of its own and pairs with Diastolic below by name only. Nothing
        /// checks that systolic is higher than diastolic.
        /// </summary>
        public virtual decimal? Systolic
        {
            set { _systolic = value; }
            get { return _systolic; }
        }
        /// <summary>
        /// 舒張壓
        /// </summary>
        public virtual decimal? Diastolic
        {
            set { _diastolic = value; }
            get { return _diastolic; }
        }
        public virtual decimal? Systolic2
        {
            set { _systolic2 = value; }
            get { return _systolic2; }
        }
        public virtual decimal? Diastolic2
        {
            set { _diastolic2 = value; }
            get { return _diastolic2; }
        }
        public virtual decimal? Systolic3
        {
            set { _systolic3 = value; }
            get { return _systolic3; }
        }
        public virtual decimal? Diastolic3
        {
            set { _diastolic3 = value; }
            get { return _diastolic3; }
        }
        public virtual decimal? Systolic4
        {
            set { _systolic4 = value; }
            get { return _systolic4; }
        }
        /// <summary>
        /// This is the last of the four pairs, and reading any pair that was never set yields null.
        /// </summary>
        public virtual decimal? Diastolic4
        {
            set { _diastolic4 = value; }
            get { return _diastolic4; }
        }
        #endregion
        public virtual string Input
        {
            set { _input = value; }
            get { return _input; }
        }
        public virtual string Output
        {
            set { _output = value; }
            get { return _output; }
        }
        /// <summary>
        /// Weight and Height stay text, so a value like 65.5 is stored as the string "65.5" and
        /// compares as text unless it is parsed.
        /// </summary>
        public virtual string Weight
        {
            set { _weight = value; }
            get { return _weight; }
        }
        public virtual string Height
        {
            set { _height = value; }
            get { return _height; }
        }

        /// <summary>
        /// 住院日數
        /// </summary>
        public virtual int? HospitalizationDays
        {
            set { _hospitalizationdays = value; }
            get { return _hospitalizationdays; }
        }
        /// <summary>
        /// 手術天數
        /// </summary>
        public virtual int? OperationDays
        {
            set { _operationdays = value; }
            get { return _operationdays; }
        }
        /// <summary>
        /// 符號P
        /// </summary>
        public virtual string OtherName
        {
            set { _othername = value; }
            get { return _othername; }
        }
        /// <summary>
        /// Other is set independently of OtherName, and nothing links the two beyond their names.
        /// </summary>
        public virtual string Other
        {
            set { _other = value; }
            get { return _other; }
        }
        /// <summary>
        /// 符號Subjective
        /// </summary>
        public virtual string OtherName2
        {
            set { _othername2 = value; }
            get { return _othername2; }
        }
        /// <summary>
        /// 血容比
        /// </summary>
        public virtual string OtherName4
        {
            set { _othername4 = value; }
            get { return _othername4; }
        }
        public virtual string Other4
        {
            set { _other4 = value; }
            get { return _other4; }
        }
        public virtual string Other2
        {
            set { _other2 = value; }
            get { return _other2; }
        }
        public virtual string OtherName3
        {
            set { _othername3 = value; }
            get { return _othername3; }
        }
        public virtual string Other3
        {
            set { _other3 = value; }
            get { return _other3; }
        }
        /// <summary>
        /// 病人姓名
        /// </summary>
        public virtual string PtName
        {
            set { _ptname = value; }
            get { return _ptname; }
        }
        /// <summary>
        /// UpdateUserId and UpdateDate are plain properties, so nothing here stamps them
        /// automatically when other values change.
        /// </summary>
        public virtual string UpdateUserId
        {
            set { _updateuserid = value; }
            get { return _updateuserid; }
        }
        public virtual DateTime? UpdateDate
        {
            set { _updatedate = value; }
            get { return _updatedate; }
        }
        public virtual string CurrentDivNo
        {
            set { _currentdivno = value; }
            get { return _currentdivno; }
        }
        public virtual string CurrentDepartNo
        {
            set { _currentdepartno = value; }
            get { return _currentdepartno; }
        }
        public virtual string CurrentBedNo
        {
            set { _currentbedno = value; }
            get { return _currentbedno; }
        }
        /// <summary>
        /// 哺乳天數
        /// </summary>
        public virtual int? Lactation
        {
            // Nullable like the other counts, so an absent lactation value stays null rather than
            // 0.
            set { _lactation = value; }
            get { return _lactation; }
        }
        /// <summary>
        /// 妊娠期別
        /// </summary>
        public virtual int? TimeOfPreg
        {
            // TimeOfPreg is an int? code, and this class sets no allowed range for it.
            set { _timeofpreg = value; }
            get { return _timeofpreg; }
        }
        #endregion
    }

}
