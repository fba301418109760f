/*
 * Builds the DSS combined operations port for this proxy by creating one XBeeServiceOperations
 * port and registering it under the contract identifier with its name as metadata.
 */
using Microsoft.Dss.Core;

namespace TelraRa.Robotics.XBee.Proxy
{
    public class CombinedOperationsPort : DssCombinedOperationsPort
    {
        public  XBeeServiceOperations XBeeServiceOperations;

        public  CombinedOperationsPort()
        {
            XBeeServiceOperations = new XBeeServiceOperations();

            Initialize(new DssOperationsPortMetadata[] 
            {
                new DssOperationsPortMetadata(XBeeServiceOperations, Contract.Identifier, "XBeeServiceOperations", "")
            });
        }

    }
}
