/*
 * Builds SOAP faults for DSS responses: a private constructor sets the receiver fault code, an
 * empty detail and fixed node and role, and each public constructor chains to it before filling
 * the reason texts from a message, an exception or both. ToString joins the reasons into one line
 * for tracing.
 */
using System;
using System.Text;
using System.IO.Ports;

using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using submgr = Microsoft.Dss.Services.SubscriptionManager;
using Microsoft.Ccr.Core;

using W3C.Soap;

using TelraRa.Robotics.XBee;
using Grommet.Net.XBee;

namespace TelraRa.Robotics
{
    public class SoapFault : Fault
    {
        /// <summary>
        /// Every public constructor runs this first, so each fault is marked as a receiver-side
        /// fault.
        /// </summary>
        private SoapFault()
        {
            Code = new FaultCode();
            Code.Value = FaultCodes.Receiver;
            Detail = new Detail();
            Node = "Node";
            Role = "Role";
        }

        public SoapFault(string message)
            : this()
        {
            ReasonText []reason = new ReasonText[1];
            reason[0] = new ReasonText();
            reason[0].Value = message;
            Reason = reason;
        }

        public SoapFault(string message, Exception ex)
            : this()
        {
            // The caller's message comes first, then the text from Exception.ToString, which
            // includes the exception type and message.
            ReasonText[] reason = new ReasonText[2];
            reason[0] = new ReasonText();
            reason[1] = new ReasonText();
            reason[0].Value = message;
            reason[1].Value = ex.ToString();
            Reason = reason;
        }

        public SoapFault(System.Exception ex)
            : this()
        {
            ReasonText[] reason = new ReasonText[1];
            reason[0] = new ReasonText();
            reason[0].Value = ex.ToString();
            Reason = reason;
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            // Each entry is followed by "; ", so a single reason "timeout" yields "timeout; ",
            // trailing separator included.
            foreach (ReasonText rt in this.Reason)
            {
                buf.AppendFormat("{0}; ", rt.Value);
            }
            return buf.ToString();
        }
    }

}
