// Stand-in for the application server: hosts the contract IKGnLogawWCF with WCF's ServiceHost over
// net.tcp under Mono, so that KGnLogaw can be run and tested here.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KGnLogawBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    /// <summary>
    /// Starts the stand-in: AppServer.exe PORT USER PASSWORD. Prints one line once it listens and
    /// runs until it is killed.
    /// </summary>
    class Program
    {
        static void Main(string[] pArgs)
        {
            AppServerService.g_User = pArgs[1];
            AppServerService.g_Password = pArgs[2];
            AppServerService.g_Db = new SqliteConnection("Data Source=:memory:");
            AppServerService.g_Db.Open();
            AppServerService.Consultar("CREATE TABLE SALIDAS (PROGRAMA TEXT, USUARIO TEXT, FECHA DATETIME)", null, -1);

            ServiceHost lHost = new ServiceHost(typeof(AppServerService));
            ServiceEndpoint lEndpoint = lHost.AddServiceEndpoint(typeof(IKGnLogawWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + pArgs[0] + "/IKGnLogawWCF");
            foreach (OperationDescription lOperation in lEndpoint.Contract.Operations)
            {
                lOperation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                lOperation.Behaviors.Add(new ObjectArrayBehavior(lOperation));
            }
            lHost.Description.Behaviors.Add(new FaultBehavior());
            lHost.Open();
            Console.WriteLine("AppServer escuchando en " + lEndpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Mono ignores ServiceKnownType on synchronous operations, so object[] is added to the known
    /// types of every serializer here.
    /// </summary>
    class ObjectArrayBehavior : DataContractSerializerOperationBehavior
    {
        public ObjectArrayBehavior(OperationDescription pOperation) : base(pOperation)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> lTypes = new List<Type>(knownTypes);
            lTypes.Add(typeof(object[]));
            return base.CreateSerializer(type, name, ns, lTypes);
        }
    }

    /// <summary>
    /// Mono's own fault replies carry no RelatesTo, so the .NET client never matches them to its
    /// request. Every exception becomes a fault with its message, related to the request.
    /// </summary>
    class FaultBehavior : IServiceBehavior, IErrorHandler
    {
        public void AddBindingParameters(ServiceDescription pDescription, ServiceHostBase pHost, System.Collections.ObjectModel.Collection<ServiceEndpoint> pEndpoints, BindingParameterCollection pParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription pDescription, ServiceHostBase pHost)
        {
            foreach (ChannelDispatcher lDispatcher in pHost.ChannelDispatchers)
            {
                lDispatcher.ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription pDescription, ServiceHostBase pHost)
        {
        }

        public bool HandleError(Exception pError)
        {
            return true;
        }

        public void ProvideFault(Exception pError, MessageVersion pVersion, ref Message pFault)
        {
            MessageFault lFault = MessageFault.CreateFault(FaultCode.CreateSenderFaultCode("Error", "http://kactus"), new FaultReason(pError.Message));
            pFault = Message.CreateMessage(pVersion, lFault, "http://www.w3.org/2005/08/addressing/soap/fault");
            pFault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
