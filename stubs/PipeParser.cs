// Stand-in for the HL7 library's (NHapi's) pipe parser, which is not served here. It reads an
// HL7 v2.4 RAS^O17 message into the model of Hl7Model.cs; it refuses any other message type.
using NHapi.Base.Model;
using NHapi.Model.V24.Group;
using NHapi.Model.V24.Message;
using NHapi.Model.V24.Segment;
using System;
using System.Linq;

namespace NHapi.Base.Parser
{
    public class PipeParser
    {
        /// <summary>
        /// Segments end at CR, LF or CRLF. MSH-1 is the field separator, and MSH-2 gives the
        /// component, repetition and subcomponent separators, in that order.
        /// </summary>
        public IMessage Parse(string message)
        {
            string[] lines = message.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0 || !lines[0].StartsWith("MSH") || lines[0].Length < 8)
            {
                throw new FormatException("The message does not begin with an MSH segment");
            }
            char field = lines[0][3];
            string[] msh = lines[0].Split(field);
            char component = msh[1][0], repetition = msh[1][1], subcomponent = msh[1][3];
            // MSH-1 is the separator itself, so MSH-n is at n-1.
            string[] type = msh.Length > 8 ? msh[8].Split(component) : new string[0];
            string name = string.Join("^", type.Take(2));
            if (name != "RAS^O17")
            {
                throw new NotSupportedException(string.Format("Message type {0} is not supported", name));
            }

            RAS_O17 ras = new RAS_O17();
            foreach (string line in lines.Skip(1))
            {
                string[][][][] fields = line.Split(field)
                    .Select(f => f.Split(repetition)
                        .Select(r => r.Split(component).Select(c => c.Split(subcomponent)).ToArray())
                        .ToArray())
                    .ToArray();
                switch (line.Substring(0, Math.Min(3, line.Length)))
                {
                    case "PID":
                        ras.PATIENT.PID = Fill(new PID(), fields);
                        break;
                    case "PV1":
                        ras.PATIENT.PATIENT_VISIT.PV1 = Fill(new PV1(), fields);
                        break;
                    case "ORC":
                        ras.Orders.Add(new RAS_O17_ORDER(Fill(new ORC(), fields)));
                        break;
                    case "RXA":
                        CurrentOrder(ras).RXAs.Add(Fill(new RXA(), fields));
                        break;
                    case "OBX":
                        CurrentOrder(ras).Observations.Add(new RAS_O17_OBSERVATION(Fill(new OBX(), fields)));
                        break;
                }
            }
            return ras;
        }

        private static T Fill<T>(T segment, string[][][][] fields) where T : Hl7Segment
        {
            segment.Fields = fields;
            return segment;
        }

        /// <summary>
        /// An RXA or OBX before any ORC opens an ORDER of its own.
        /// </summary>
        private static RAS_O17_ORDER CurrentOrder(RAS_O17 ras)
        {
            if (ras.Orders.Count == 0)
            {
                ras.Orders.Add(new RAS_O17_ORDER(new ORC()));
            }
            return ras.Orders[ras.Orders.Count - 1];
        }
    }
}
