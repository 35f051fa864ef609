/*
 * Abstract generic base: two serialized properties plus two abstract factory methods that each
 * subclass implements to return its own type T.
 */
using System.Runtime.Serialization;

namespace ralsaRa.Model
{
    [DataContract]
    public abstract class RetornoDoWS<T>
    {
        [DataMember]
        public bool Sucesso { get; set; }
        [DataMember]
        public string Mensagem { get; set; }
        public abstract T InformarError(string mensagem = null);
        public abstract T InformarSucesso(string mensagem);
    }
}
