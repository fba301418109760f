/*
 * Asks the DSS constructor service to start a service for this contract. Each CreateService
 * overload builds a ServiceInfoType from the contract identifier, copies any partners into its
 * partner list and posts a Create message to the constructor port. It then returns the response
 * port at once, so the caller must receive on that port to learn the outcome.
 */
namespace TelraRa.Robotics.XBee.Proxy
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Microsoft.Dss.Core;
    using Microsoft.Dss.Core.Attributes;
    using Microsoft.Dss.Core.DsspHttp;
    using Microsoft.Dss.ServiceModel.Dssp;
    using Microsoft.Dss.ServiceModel.DsspServiceBase;
    using Microsoft.Dss.Services.Constructor;
    using submgr = Microsoft.Dss.Services.SubscriptionManager;
    using W3C.Soap;

    /// <summary>
    /// Contract class for XBee Service.
    /// </summary>
    [DisplayName("TelraRa XBeeService")]
    [XmlType(IncludeInSchema = false)]
    [Description("Provides access to remote XBee devices")]
    public class Contract
    {
        /// <summary>
        /// Service Contract Identifier for the XBee service
        /// </summary>
        public const string Identifier = "http://schemas.telrara.com/2010/05/xbeeservice.html";

        /// <summary>
        /// Creates the service.
        /// </summary>
        /// <param name="constructorServicePort">The constructor service port.</param>
        /// <param name="service">The service.</param>
        /// <param name="partners">The partners.</param>
        public static DsspResponsePort<CreateResponse> CreateService(
            ConstructorPort constructorServicePort,
            string service,
            params PartnerType[] partners)
        {
            DsspResponsePort<CreateResponse> response = new DsspResponsePort<CreateResponse>();
            // The service string is passed along with the identifier. The overload below passes
            // null in its place.
            ServiceInfoType info = new ServiceInfoType(Robotics.XBee.Proxy.Contract.Identifier, service);
            // A params array is null only when a caller passes null explicitly. With no partners
            // listed it is an empty array, so PartnerList becomes an empty list.
            if (null != partners)
            {
                info.PartnerList = new List<PartnerType>(partners);
            }

            // Posting does not wait for a reply. A failed creation arrives on the returned port as
            // a Fault instead of a CreateResponse.
            constructorServicePort.Post(new Create(info, response));
            return response;
        }

        /// <summary>
        /// Creates the service.
        /// </summary>
        /// <param name="constructorServicePort">The constructor service port.</param>
        /// <param name="partners">The partners.</param>
        public static DsspResponsePort<CreateResponse> CreateService(ConstructorPort constructorServicePort, params PartnerType[] partners)
        {
            DsspResponsePort<CreateResponse> response = new DsspResponsePort<CreateResponse>();
            // This matches the overload above except that no service string is given.
            ServiceInfoType info = new ServiceInfoType(Robotics.XBee.Proxy.Contract.Identifier, null);
            if (null != partners)
            {
                info.PartnerList = new List<PartnerType>(partners);
            }

            constructorServicePort.Post(new Create(info, response));
            return response;
        }
    }
}
