// Stand-in for the HL7 library (NHapi), which is not served here: the RAS^O17 message of HL7 v2.4
// with just the groups, segments and data types that the plug-in reads. PipeParser.cs fills it.
// An absent or empty field, component or repetition reads as a null Value.
using NHapi.Base.Model;
using NHapi.Model.V24.Datatype;
using NHapi.Model.V24.Group;
using NHapi.Model.V24.Segment;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NHapi.Base.Model
{
    /// <summary>
    /// NHapi's IMessage declares members such as Version; this one declares none, so here it only
    /// marks a message.
    /// </summary>
    public interface IMessage
    {
    }

    /// <summary>
    /// One value: the first subcomponent of its component.
    /// </summary>
    public abstract class Hl7Primitive
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Component at a 1-based position of a repetition (components, then subcomponents).
        /// </summary>
        internal static T At<T>(string[][] components, int position) where T : Hl7Primitive, new()
        {
            string[] component = Component(components, position);
            T primitive = new T();
            primitive.Value = component.Length == 0 || component[0].Length == 0 ? null : component[0];
            return primitive;
        }

        /// <summary>
        /// The subcomponents of the component at a 1-based position; none when it isn't there.
        /// </summary>
        internal static string[] Component(string[][] components, int position)
        {
            return position <= components.Length ? components[position - 1] : new string[0];
        }
    }

    public abstract class Hl7Composite
    {
        private readonly string[][] _components;

        protected Hl7Composite(string[][] components)
        {
            _components = components;
        }

        protected T At<T>(int position) where T : Hl7Primitive, new()
        {
            return Hl7Primitive.At<T>(_components, position);
        }

        /// <summary>
        /// The subcomponents of a component, as the components of a composite inside it.
        /// </summary>
        protected string[][] Subcomponents(int position)
        {
            return Hl7Primitive.Component(_components, position).Select(s => new[] { s }).ToArray();
        }
    }

    public abstract class Hl7Segment
    {
        private string[][][][] _fields = new string[0][][][];

        /// <summary>
        /// Fields by their HL7 position, then repetitions, components and subcomponents.
        /// </summary>
        internal string[][][][] Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        /// <summary>
        /// A repetition that isn't there is an empty one.
        /// </summary>
        protected string[][] Rep(int field, int repetition)
        {
            // Any field or repetition index past the end gives an empty repetition here; NHapi
            // adds a new repetition only at the next index and throws an HL7Exception beyond it.
            return field < _fields.Length && repetition < _fields[field].Length ? _fields[field][repetition] : new string[0][];
        }

        protected T At<T>(int field) where T : Hl7Primitive, new()
        {
            return Hl7Primitive.At<T>(Rep(field, 0), 1);
        }
    }
}

namespace NHapi.Model.V24.Datatype
{
    public class ST : Hl7Primitive
    {
    }

    public class NM : Hl7Primitive
    {
    }

    /// <summary>
    /// The time of an event: YYYYMMDD[HHMM[SS]], with any fraction or offset ignored.
    /// </summary>
    public class DTM : Hl7Primitive
    {
        public DateTime GetAsDate()
        {
            string digits = Regex.Match(Value ?? string.Empty, @"^\d*").Value;
            return DateTime.ParseExact(digits, new[] { "yyyyMMdd", "yyyyMMddHHmm", "yyyyMMddHHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
    }

    public class TS : Hl7Composite
    {
        public TS(string[][] components) : base(components) { }

        public DTM TimeOfAnEvent { get { return At<DTM>(1); } }
    }

    public class EI : Hl7Composite
    {
        public EI(string[][] components) : base(components) { }

        public ST EntityIdentifier { get { return At<ST>(1); } }
    }

    public class HD : Hl7Composite
    {
        public HD(string[][] components) : base(components) { }

        public ST NamespaceID { get { return At<ST>(1); } }
    }

    public class PL : Hl7Composite
    {
        public PL(string[][] components) : base(components) { }

        public ST PointOfCare { get { return At<ST>(1); } }

        public ST Bed { get { return At<ST>(3); } }

        public HD Facility { get { return new HD(Subcomponents(4)); } }

        public ST LocationDescription { get { return At<ST>(9); } }
    }

    public class CE : Hl7Composite
    {
        public CE(string[][] components) : base(components) { }

        public ST Identifier { get { return At<ST>(1); } }

        public ST Text { get { return At<ST>(2); } }

        public ST AlternateIdentifier { get { return At<ST>(4); } }

        public ST AlternateText { get { return At<ST>(5); } }
    }

    public class FN : Hl7Composite
    {
        public FN(string[][] components) : base(components) { }

        public ST Surname { get { return At<ST>(1); } }
    }

    public class XCN : Hl7Composite
    {
        public XCN(string[][] components) : base(components) { }

        public ST IDNumber { get { return At<ST>(1); } }

        public FN FamilyName { get { return new FN(Subcomponents(2)); } }

        public ST GivenName { get { return At<ST>(3); } }
    }

    public class CX : Hl7Composite
    {
        public CX(string[][] components) : base(components) { }

        public ST ID { get { return At<ST>(1); } }
    }

    public class XPN : Hl7Composite
    {
        public XPN(string[][] components) : base(components) { }

        public ST GivenName { get { return At<ST>(2); } }
    }

    /// <summary>
    /// An observation value, whose type OBX-2 gives: an NM for NM, else an ST.
    /// </summary>
    public class Varies
    {
        private readonly Hl7Primitive _data;

        public Varies(Hl7Primitive data)
        {
            _data = data;
        }

        public Hl7Primitive Data
        {
            get { return _data; }
        }
    }
}

namespace NHapi.Model.V24.Segment
{
    public class ORC : Hl7Segment
    {
        public EI PlacerOrderNumber { get { return new EI(Rep(2, 0)); } }

        public EI FillerOrderNumber { get { return new EI(Rep(3, 0)); } }

        public PL EntererSLocation { get { return new PL(Rep(13, 0)); } }
    }

    public class RXA : Hl7Segment
    {
        public NM GiveSubIDCounter { get { return At<NM>(1); } }

        public TS DateTimeStartOfAdministration { get { return new TS(Rep(3, 0)); } }

        public CE AdministeredCode { get { return new CE(Rep(5, 0)); } }

        public NM AdministeredAmount { get { return At<NM>(6); } }

        public XCN GetAdministeringProvider(int rep) { return new XCN(Rep(10, rep)); }

        public CE GetSubstanceTreatmentRefusalReason(int rep) { return new CE(Rep(18, rep)); }
    }

    public class PID : Hl7Segment
    {
        public CX GetPatientIdentifierList(int rep) { return new CX(Rep(3, rep)); }

        public CX GetAlternatePatientIDPID(int rep) { return new CX(Rep(4, rep)); }

        public XPN GetPatientName(int rep) { return new XPN(Rep(5, rep)); }
    }

    public class PV1 : Hl7Segment
    {
        public PL AssignedPatientLocation { get { return new PL(Rep(3, 0)); } }

        public CX VisitNumber { get { return new CX(Rep(19, 0)); } }
    }

    public class OBX : Hl7Segment
    {
        public ST ValueType { get { return At<ST>(2); } }

        public CE ObservationIdentifier { get { return new CE(Rep(3, 0)); } }

        public Varies GetObservationValue(int rep)
        {
            string[][] value = Rep(5, rep);
            // Only NM gets its own type here, and every other OBX-2 value gives an ST of the first
            // component; NHapi builds whatever type OBX-2 names, such as a CE composite.
            return new Varies(ValueType.Value == "NM" ? (Hl7Primitive)Hl7Primitive.At<NM>(value, 1) : Hl7Primitive.At<ST>(value, 1));
        }

        public TS DateTimeOfTheObservation { get { return new TS(Rep(14, 0)); } }
    }
}

namespace NHapi.Model.V24.Group
{
    public class RAS_O17_PATIENT_VISIT
    {
        private PV1 _pv1 = new PV1();

        public PV1 PV1
        {
            get { return _pv1; }
            set { _pv1 = value; }
        }
    }

    public class RAS_O17_PATIENT
    {
        private PID _pid = new PID();
        private readonly RAS_O17_PATIENT_VISIT _patientVisit = new RAS_O17_PATIENT_VISIT();

        public PID PID
        {
            get { return _pid; }
            set { _pid = value; }
        }

        public RAS_O17_PATIENT_VISIT PATIENT_VISIT
        {
            get { return _patientVisit; }
        }
    }

    public class RAS_O17_OBSERVATION
    {
        private readonly OBX _obx;

        public RAS_O17_OBSERVATION(OBX obx)
        {
            _obx = obx;
        }

        public OBX OBX
        {
            get { return _obx; }
        }
    }

    public class RAS_O17_ORDER
    {
        private readonly ORC _orc;
        private readonly List<RXA> _rxas = new List<RXA>();
        private readonly List<RAS_O17_OBSERVATION> _observations = new List<RAS_O17_OBSERVATION>();

        public RAS_O17_ORDER(ORC orc)
        {
            _orc = orc;
        }

        public ORC ORC
        {
            get { return _orc; }
        }

        internal List<RXA> RXAs
        {
            get { return _rxas; }
        }

        internal List<RAS_O17_OBSERVATION> Observations
        {
            get { return _observations; }
        }

        public int RXARepetitionsUsed
        {
            get { return _rxas.Count; }
        }

        public int OBSERVATIONRepetitionsUsed
        {
            get { return _observations.Count; }
        }

        public RXA GetRXA(int rep)
        {
            // Past the end this gives a new RXA that the order does not keep; NHapi adds a
            // repetition only at the next index and throws beyond it.
            return rep < _rxas.Count ? _rxas[rep] : new RXA();
        }

        public RAS_O17_OBSERVATION GetOBSERVATION(int rep)
        {
            // As with GetRXA, the observation made past the end is not added to the order, unlike
            // NHapi.
            return rep < _observations.Count ? _observations[rep] : new RAS_O17_OBSERVATION(new OBX());
        }
    }
}

namespace NHapi.Model.V24.Message
{
    public class RAS_O17 : IMessage
    {
        private readonly RAS_O17_PATIENT _patient = new RAS_O17_PATIENT();
        private readonly List<RAS_O17_ORDER> _orders = new List<RAS_O17_ORDER>();

        public RAS_O17_PATIENT PATIENT
        {
            get { return _patient; }
        }

        internal List<RAS_O17_ORDER> Orders
        {
            get { return _orders; }
        }

        public RAS_O17_ORDER GetORDER(int rep)
        {
            // Any index past the end gives a new ORDER with an empty ORC that the message does not
            // keep; NHapi would add one only at the next index and throw beyond it.
            return rep < _orders.Count ? _orders[rep] : new RAS_O17_ORDER(new ORC());
        }
    }
}
