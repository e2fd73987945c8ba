using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono no entrega a los serializadores de las operaciones sincronas los tipos de ServiceKnownType
    // (p. ej. object[] dentro de un object); este comportamiento se los entrega
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public TiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public static void Aplicar(ContractDescription contrato)
        {
            // Both ends apply this, the client in ServiceWrapper and the server host, so both
            // serialize with the operation's known types.
            foreach (OperationDescription operacion in contrato.Operations)
            {
                // The default is removed so that this behavior alone builds the serializers.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes passed in are ignored in favour of the operation's own.
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }
    }
}
