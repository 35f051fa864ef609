/*
 * Hosts Service1 as a REST endpoint over WebHttpBinding at the address taken from BDConn, then
 * keeps the process alive. Iniciar registers EsperaTaskBehavior before Open, because service
 * behaviors are applied only while the host opens. That behavior finds operations whose contract
 * method returns a generic Task, rewrites their reply type to the task's result type and installs
 * EsperaTaskOperacao. EsperaTaskOperacao wraps the original invoker, blocks until the task ends
 * and returns its Result.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Threading;
using System.Threading.Tasks;
using ralsaRa.Model;

namespace ralsaRa
{
    public class Program
    {
        /// <summary>
        /// Returns a host that is already open; the caller owns it and must dispose it to stop
        /// listening.
        /// </summary>
        public static WebServiceHost Iniciar(string url)
        {
            var host = new WebServiceHost(typeof(Service1), new Uri(url));
            host.AddServiceEndpoint(typeof(IService1), new WebHttpBinding(), "");
            host.Description.Behaviors.Add(new EsperaTaskBehavior());
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string url = BDConn.EnderecoServico.OriginalString;
            using (WebServiceHost host = Iniciar(url))
            {
                Console.WriteLine("ralsaRa ouvindo em " + url);
                // Blocks the main thread forever, so the using block never ends and the host stays
                // open until the process is killed.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    // Mono's WCF serializes the Task<T> itself ("{}"): operations returning Task<T> answer T once the task ends.
    public class EsperaTaskBehavior : IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription sd, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection p)
        {
            // Runs while the host opens, for every endpoint and operation. Only generic
            // Task-derived return types qualify, so a plain non-generic Task return is left
            // unchanged.
            foreach (ServiceEndpoint ep in endpoints)
                foreach (OperationDescription od in ep.Contract.Operations)
                    if (od.SyncMethod != null && od.SyncMethod.ReturnType.IsGenericType && typeof(Task).IsAssignableFrom(od.SyncMethod.ReturnType))
                    {
                        // Messages[1] is the reply message of the request/reply operation. Setting
                        // its return type to T makes the serializer write T instead of the Task
                        // object.
                        od.Messages[1].Body.ReturnValue.Type = od.SyncMethod.ReturnType.GetGenericArguments()[0];
                        od.Behaviors.Add(new EsperaTaskOperacao());
                    }
        }

        public void ApplyDispatchBehavior(ServiceDescription sd, ServiceHostBase host) { }
        public void Validate(ServiceDescription sd, ServiceHostBase host) { }
    }

    public class EsperaTaskOperacao : IOperationBehavior, IOperationInvoker
    {
        /// <summary>
        /// The invoker WCF built for the operation. It is null until ApplyDispatchBehavior runs
        /// during host opening.
        /// </summary>
        private IOperationInvoker interno;

        public void ApplyDispatchBehavior(OperationDescription od, DispatchOperation dop)
        {
            interno = dop.Invoker;
            dop.Invoker = this;
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            // The inner invoker calls the service method, and its return value must be a Task, or
            // this cast throws.
            var task = (Task)interno.Invoke(instance, inputs, out outputs);
            // Blocks the request thread until the task ends. A faulted task throws
            // AggregateException here.
            task.Wait();
            // Result is read by reflection because T differs from one operation to the next.
            return task.GetType().GetProperty("Result").GetValue(task, null);
        }

        public object[] AllocateInputs() { return interno.AllocateInputs(); }
        /// <summary>
        /// Reporting synchronous makes the dispatcher call Invoke, so InvokeBegin and InvokeEnd,
        /// which throw, are not used.
        /// </summary>
        public bool IsSynchronous { get { return true; } }
        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) { throw new NotSupportedException(); }
        public void AddBindingParameters(OperationDescription od, BindingParameterCollection p) { }
        public void ApplyClientBehavior(OperationDescription od, ClientOperation co) { }
        public void Validate(OperationDescription od) { }
    }
}
