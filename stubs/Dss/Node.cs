// Stand-in for the robot service host's node, not the host itself: it creates services by contract,
// joins proxy ports to them and serves their state pages, as much as the example needs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Microsoft.Ccr.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.Core.DsspHttp;
using Microsoft.Dss.Core.Transforms;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using Microsoft.Dss.Services.Constructor;
using W3C.Soap;

namespace Microsoft.Dss.Core
{
    public class DssNode
    {
        private const string MountPoint = "/mountpoint/";
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(10);

        private readonly string _storeFolder;
        private readonly Dictionary<string, Type> _contracts = new Dictionary<string, Type>();
        private readonly ConcurrentDictionary<string, DsspServiceBase> _services = new ConcurrentDictionary<string, DsspServiceBase>(StringComparer.OrdinalIgnoreCase);
        private HttpListener _web;

        private DssNode(string storeFolder)
        {
            _storeFolder = storeFolder;
            ConstructorPort = new ConstructorPort();
            ConstructorPort.Attach(item => Create((Create)item));
        }

        public ConstructorPort ConstructorPort { get; private set; }

        /// <summary>
        /// Loads the services and transforms beside the host, and serves the state pages on
        /// http://localhost:webPort/ unless webPort is 0.
        /// </summary>
        public static DssNode Start(int webPort, string storeFolder)
        {
            DssNode node = new DssNode(storeFolder);
            string runtime = typeof(DssNode).Assembly.GetName().Name;
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (!assembly.GetReferencedAssemblies().Any(a => a.Name == runtime))
                        continue;
                    foreach (Type type in assembly.GetTypes())
                    {
                        ContractAttribute contract = type.GetCustomAttribute<ContractAttribute>();
                        if (contract != null && typeof(DsspServiceBase).IsAssignableFrom(type))
                            node._contracts[contract.Identifier] = type;
                        if (typeof(TransformBase).IsAssignableFrom(type))
                            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    }
                }
                catch (Exception e) when (e is BadImageFormatException || e is IOException || e is ReflectionTypeLoadException)
                {
                }
            }
            if (webPort != 0)
            {
                node._web = new HttpListener();
                node._web.Prefixes.Add("http://localhost:" + webPort + "/");
                node._web.Start();
                new Thread(node.Serve) { IsBackground = true }.Start();
            }
            return node;
        }

        public void Stop()
        {
            if (_web != null)
                _web.Close();
        }

        /// <summary>
        /// Each operation posted to a proxy port reaches the service at address as the service's
        /// operation of the same name.
        /// </summary>
        public void Join(DssCombinedOperationsPort proxy, string address)
        {
            PortSet service = _services[address].MainPort;
            foreach (DssOperationsPortMetadata metadata in proxy.Ports)
            {
                metadata.Port.Attach(item =>
                {
                    DsspOperation operation = (DsspOperation)item;
                    Type type = service.Types.FirstOrDefault(t => t.Name == item.GetType().Name);
                    if (type != null)
                        service.PostUnknownType(operation.ConvertTo(type));
                });
            }
        }

        private void Create(Create create)
        {
            try
            {
                Type type;
                if (!_contracts.TryGetValue(create.Body.Contract, out type))
                    throw new InvalidOperationException("No service beside the host has the contract " + create.Body.Contract);
                DsspServiceBase service = (DsspServiceBase)Activator.CreateInstance(type, new object[] { new DsspServiceCreationPort() });
                service.Contract = create.Body.Contract;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    InitialStatePartnerAttribute partner = field.GetCustomAttribute<InitialStatePartnerAttribute>();
                    EmbeddedResourceAttribute resource = field.GetCustomAttribute<EmbeddedResourceAttribute>();
                    ServicePortAttribute port = field.GetCustomAttribute<ServicePortAttribute>();
                    if (field.IsDefined(typeof(ServiceStateAttribute)))
                    {
                        service.StatePath = partner == null ? null : Path.Combine(_storeFolder, partner.ServiceUri.Replace(MountPoint, ""));
                        field.SetValue(service, service.StatePath != null && File.Exists(service.StatePath) ? LoadState(field.FieldType, service.StatePath) : null);
                    }
                    if (resource != null)
                    {
                        using (StreamReader reader = new StreamReader(type.Assembly.GetManifestResourceStream(resource.Name)))
                            field.SetValue(service, reader.ReadToEnd());
                    }
                    if (port != null)
                    {
                        service.MainPort = (PortSet)field.GetValue(service);
                        service.Address = port.Path;
                    }
                }
                service.StartService();
                _services[service.Address] = service;
                create.ResponsePort.Post(new CreateResponse(service.Address));
            }
            catch (Exception e)
            {
                create.ResponsePort.Post(Fault.FromReason(e.Message));
            }
        }

        private static object LoadState(Type type, string path)
        {
            using (FileStream file = File.OpenRead(path))
                return new XmlSerializer(type).Deserialize(file);
        }

        /// <summary>
        /// GET /service-path answers with the service's HttpGet reply: its state as XML, turned into
        /// HTML by the transform it names.
        /// </summary>
        private void Serve()
        {
            while (_web.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _web.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string page;
                string contentType = "text/html";
                DsspServiceBase service;
                if (!_services.TryGetValue(context.Request.Url.AbsolutePath.TrimEnd('/'), out service))
                {
                    context.Response.StatusCode = 404;
                    page = "No service at " + context.Request.Url.AbsolutePath;
                }
                else
                {
                    HttpGet get = new HttpGet(new HttpGetRequestType());
                    service.MainPort.PostUnknownType(get);
                    object reply = get.ResponsePort.Receive(ReplyTimeout);
                    HttpResponseType response = reply as HttpResponseType;
                    if (response == null)
                    {
                        context.Response.StatusCode = 500;
                        page = reply == null ? "No reply" : string.Join("; ", ((Fault)reply).Reason.Select(r => r.Value));
                    }
                    else
                    {
                        context.Response.StatusCode = (int)response.Status;
                        StringWriter xml = new StringWriter();
                        new XmlSerializer(response.Body.GetType()).Serialize(xml, response.Body);
                        page = xml.ToString();
                        if (response.Transform == null)
                            contentType = "text/xml";
                        else
                        {
                            XslCompiledTransform transform = new XslCompiledTransform();
                            transform.Load(XmlReader.Create(new StringReader(response.Transform)));
                            MemoryStream html = new MemoryStream();
                            transform.Transform(XmlReader.Create(new StringReader(page)), null, html);
                            page = Encoding.UTF8.GetString(html.ToArray());
                        }
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(page);
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
