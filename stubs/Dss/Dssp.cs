// Stand-in for the robot service host's runtime (operations, messages, attributes, faults), not the
// host itself: only the types and members that the XBee service, its proxy, its transforms and the
// example call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using Microsoft.Ccr.Core;
using Microsoft.Dss.Core.Transforms;
using Microsoft.Dss.ServiceModel.Dssp;
using W3C.Soap;

namespace W3C.Soap
{
    /// <summary>
    /// This stub defines only Receiver, while the SOAP fault codes in W3C.Soap also include Sender
    /// and the other SOAP 1.2 codes.
    /// </summary>
    public enum FaultCodes
    {
        Receiver
    }

    public class FaultCode
    {
        public FaultCodes Value { get; set; }
    }

    public class Detail
    {
    }

    public class ReasonText
    {
        public string Value { get; set; }
    }

    public class Fault
    {
        public FaultCode Code { get; set; }
        public Detail Detail { get; set; }
        public string Node { get; set; }
        public string Role { get; set; }
        public ReasonText[] Reason { get; set; }

        internal static Fault FromReason(string reason)
        {
            return new Fault { Code = new FaultCode(), Reason = new[] { new ReasonText { Value = reason } } };
        }
    }
}

namespace Microsoft.Dss.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataContractAttribute : Attribute
    {
        public string Namespace { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DataMemberAttribute : Attribute
    {
        public int Order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContractAttribute : Attribute
    {
        public ContractAttribute(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ServiceStateAttribute : Attribute
    {
        public string StateTransform { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InitialStatePartnerAttribute : Attribute
    {
        public bool Optional { get; set; }
        public string ServiceUri { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ServicePortAttribute : Attribute
    {
        public ServicePortAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
        public bool AllowMultipleInstances { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SubscriptionManagerPartnerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EmbeddedResourceAttribute : Attribute
    {
        public EmbeddedResourceAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public enum ServiceHandlerBehavior
    {
        Concurrent,
        Exclusive
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServiceHandlerAttribute : Attribute
    {
        public ServiceHandlerAttribute() : this(ServiceHandlerBehavior.Exclusive)
        {
        }

        public ServiceHandlerAttribute(ServiceHandlerBehavior behavior)
        {
            Behavior = behavior;
        }

        public ServiceHandlerBehavior Behavior { get; private set; }
    }
}

namespace Microsoft.Dss.Core
{
    public interface IDssSerializable
    {
        void CopyTo(IDssSerializable target);
        void Serialize(System.IO.BinaryWriter writer);
        object Deserialize(System.IO.BinaryReader reader);
    }

    public class DssOperationsPortMetadata
    {
        public DssOperationsPortMetadata(PortSet port, string contract, string name, string alias)
        {
            Port = port;
        }

        public PortSet Port { get; private set; }
    }

    /// <summary>
    /// Proxy operations ports that the node joins to a service together.
    /// </summary>
    public class DssCombinedOperationsPort
    {
        internal DssOperationsPortMetadata[] Ports { get; private set; }

        protected void Initialize(DssOperationsPortMetadata[] ports)
        {
            Ports = ports;
        }
    }
}

namespace Microsoft.Dss.Core.Transforms
{
    public delegate object Transform(object transformFrom);

    /// <summary>
    /// The transforms between proxy types and service types, each found by the type it starts from.
    /// </summary>
    public class TransformBase
    {
        private static readonly ConcurrentDictionary<Type, Transform> _registered = new ConcurrentDictionary<Type, Transform>();

        public static void AddProxyTransform(Type proxyType, Transform transform)
        {
            _registered[proxyType] = transform;
        }

        public static void AddSourceTransform(Type sourceType, Transform transform)
        {
            _registered[sourceType] = transform;
        }

        /// <summary>
        /// A type with no transform, one both sides share, passes as it is.
        /// </summary>
        internal static object Convert(object value)
        {
            Transform transform;
            return value != null && _registered.TryGetValue(value.GetType(), out transform) ? transform(value) : value;
        }
    }
}

namespace Microsoft.Dss.ServiceModel.Dssp
{
    public abstract class DsspOperation
    {
        internal abstract object BodyObject { get; set; }
        internal abstract PortSet ResponsePortSet { get; }

        /// <summary>
        /// This operation as the operation type of the same name on the other side, its body
        /// converted; replies to the converted one come back converted to this one's port.
        /// </summary>
        internal DsspOperation ConvertTo(Type type)
        {
            if (type == GetType())
                return this;
            DsspOperation converted = (DsspOperation)Activator.CreateInstance(type);
            converted.BodyObject = TransformBase.Convert(BodyObject);
            converted.ResponsePortSet.Attach(reply => ResponsePortSet.PostUnknownType(TransformBase.Convert(reply)));
            return converted;
        }
    }

    public class DsspOperation<TBody, TResponse> : DsspOperation where TResponse : PortSet, new()
    {
        public DsspOperation() : this(default(TBody))
        {
        }

        public DsspOperation(TBody body) : this(body, new TResponse())
        {
        }

        public DsspOperation(TBody body, TResponse responsePort)
        {
            Body = body;
            ResponsePort = responsePort;
        }

        public TBody Body { get; set; }
        public TResponse ResponsePort { get; set; }

        internal override object BodyObject
        {
            get { return Body; }
            set { Body = (TBody)value; }
        }

        internal override PortSet ResponsePortSet
        {
            get { return ResponsePort; }
        }
    }

    public class Update<TBody, TResponse> : DsspOperation<TBody, TResponse> where TResponse : PortSet, new()
    {
        public Update() { }
        public Update(TBody body) : base(body) { }
        public Update(TBody body, TResponse responsePort) : base(body, responsePort) { }
    }

    public class Get<TBody, TResponse> : DsspOperation<TBody, TResponse> where TResponse : PortSet, new()
    {
        public Get() { }
        public Get(TBody body) : base(body) { }
        public Get(TBody body, TResponse responsePort) : base(body, responsePort) { }
    }

    /// <summary>
    /// The notification port travels in the body, so that the service's subscription manager gets it.
    /// </summary>
    public class Subscribe<TBody, TResponse> : DsspOperation<TBody, TResponse> where TBody : SubscribeRequestType where TResponse : PortSet, new()
    {
        public Subscribe() { }
        public Subscribe(TBody body) : base(body) { }
        public Subscribe(TBody body, TResponse responsePort) : base(body, responsePort) { }

        public IPort NotificationPort
        {
            get { return Body.NotificationPort; }
            set { Body.NotificationPort = value; }
        }
    }

    public class DefaultUpdateResponseType
    {
    }

    public class GetRequestType
    {
    }

    public class SubscribeRequestType
    {
        public string[] TypeFilter { get; set; }
        internal IPort NotificationPort { get; set; }
    }

    public class SubscribeResponseType
    {
    }

    public class LookupRequestType
    {
    }

    public class DropRequestType
    {
    }

    public class DefaultDropResponseType
    {
    }

    public class DsspDefaultLookup : DsspOperation<LookupRequestType, PortSet<LookupResponse, Fault>>
    {
        public DsspDefaultLookup(LookupRequestType body) : base(body) { }
    }

    public class DsspDefaultDrop : DsspOperation<DropRequestType, PortSet<DefaultDropResponseType, Fault>>
    {
        public DsspDefaultDrop(DropRequestType body) : base(body) { }
    }

    public class DsspResponsePort<T> : PortSet<T, Fault>
    {
    }

    public class PartnerType
    {
    }

    public class ServiceInfoType
    {
        public ServiceInfoType(string contract, string service)
        {
            Contract = contract;
            Service = service;
        }

        public string Contract { get; private set; }
        public string Service { get; private set; }
        public List<PartnerType> PartnerList { get; set; }
    }

    public class LookupResponse : ServiceInfoType
    {
        public LookupResponse(string contract, string service) : base(contract, service)
        {
        }
    }
}

namespace Microsoft.Dss.Core.DsspHttp
{
    public class HttpGetRequestType
    {
    }

    public class HttpResponseType
    {
        public HttpResponseType(HttpStatusCode status, object body, string transform)
        {
            Status = status;
            Body = body;
            Transform = transform;
        }

        public HttpStatusCode Status { get; private set; }
        public object Body { get; private set; }
        /// <summary>
        /// The XSLT text that turns the body's XML into the page.
        /// </summary>
        public string Transform { get; private set; }
    }

    public class HttpGet : DsspOperation<HttpGetRequestType, PortSet<HttpResponseType, Fault>>
    {
        public HttpGet() { }
        public HttpGet(HttpGetRequestType body) : base(body) { }
    }
}

namespace Microsoft.Dss.Services.SubscriptionManager
{
    /// <summary>
    /// A service's subscribers: each subscribe request with its notification port and type filter.
    /// </summary>
    public class SubscriptionManagerPort
    {
        /// <summary>
        /// This stub keeps subscribers in a plain list on the class, whereas the host's
        /// SubscriptionManagerPort is a port to which subscription operations are posted.
        /// </summary>
        internal readonly List<SubscribeRequestType> Subscribers = new List<SubscribeRequestType>();
    }
}

namespace Microsoft.Dss.Services.Constructor
{
    public class CreateResponse
    {
        public CreateResponse(string service)
        {
            Service = service;
        }

        public string Service { get; private set; }
    }

    public class Create : DsspOperation<ServiceInfoType, DsspResponsePort<CreateResponse>>
    {
        public Create(ServiceInfoType body, DsspResponsePort<CreateResponse> responsePort) : base(body, responsePort) { }
    }

    public class ConstructorPort : PortSet
    {
        public ConstructorPort() : base(typeof(Create))
        {
        }

        public void Post(Create create)
        {
            PostUnknownType(create);
        }
    }
}
