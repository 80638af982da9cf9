// Stand-in for the Kactus application server: serves IAppServerContract over net.tcp with TLS on 127.0.0.1, one Servicio per session.
using KactusClient.ServiceReference;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

const string NS = "http://kactus";
int inactivo = args.Length > 1 ? int.Parse(args[1]) : 600;
X509Certificate2 certificado = Certificado();
TcpListener escucha = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
escucha.Start();
Console.WriteLine("Escuchando en 127.0.0.1:" + ((IPEndPoint)escucha.LocalEndpoint).Port);
for (int sesion = 1; ; sesion++)
{
    TcpClient cliente = escucha.AcceptTcpClient();
    int numero = sesion;
    new Thread(() => Atender(cliente, numero)).Start();
}

void Atender(TcpClient cliente, int sesion)
{
    MessageEncoder codificador = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
    BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
    Servicio servicio = new Servicio();
    cliente.ReceiveTimeout = inactivo * 1000;
    using (cliente)
    {
        Stream red = cliente.GetStream();
        BinaryReader lector = new BinaryReader(red);
        BinaryWriter escritor = new BinaryWriter(red);
        try
        {
            while (true)
            {
                switch (lector.ReadByte())
                {
                    case 0: lector.ReadBytes(2); break;
                    case 1: case 3: lector.ReadByte(); break;
                    case 2: lector.ReadBytes(lector.Read7BitEncodedInt()); break;
                    case 9:
                        lector.ReadString();
                        red.WriteByte(0x0A);
                        SslStream cifrado = new SslStream(red);
                        cifrado.AuthenticateAsServer(certificado);
                        red = cifrado;
                        lector = new BinaryReader(red);
                        escritor = new BinaryWriter(red);
                        break;
                    case 0x0C when red is SslStream: red.WriteByte(0x0B); break;
                    case 0x0C:
                        escritor.Write((byte)8);
                        escritor.Write("http://schemas.microsoft.com/ws/2006/05/framing/faults/UpgradeInvalid");
                        return;
                    case 6:
                        Message peticion = codificador.ReadMessage(new ArraySegment<byte>(lector.ReadBytes(lector.Read7BitEncodedInt())), buffers);
                        Message respuesta = Despachar(servicio, sesion, peticion);
                        respuesta.Headers.RelatesTo = peticion.Headers.MessageId;
                        ArraySegment<byte> salida = codificador.WriteMessage(respuesta, int.MaxValue, buffers);
                        escritor.Write((byte)6);
                        escritor.Write7BitEncodedInt(salida.Count);
                        escritor.Write(salida.Array, salida.Offset, salida.Count);
                        break;
                    case 7: red.WriteByte(7); return;
                    default: return;
                }
            }
        }
        catch (IOException)
        {
            Console.WriteLine($"[{sesion}] sesión cerrada");
        }
    }
}

Message Despachar(Servicio servicio, int sesion, Message peticion)
{
    MessageVersion version = peticion.Version;
    MethodInfo operacion = typeof(IAppServerContract).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == peticion.Headers.Action);
    OperationContractAttribute contrato = operacion.GetCustomAttribute<OperationContractAttribute>();
    ParameterInfo[] parametros = operacion.GetParameters();
    ParameterInfo[] entradas = parametros.Where(p => !p.IsOut).ToArray();
    object[] valores = new object[parametros.Length];
    XmlDictionaryReader cuerpo = peticion.GetReaderAtBodyContents();
    cuerpo.ReadStartElement();
    foreach (ParameterInfo p in entradas)
        valores[p.Position] = Serializador(p.ParameterType, p.Name).ReadObject(cuerpo);
    Console.WriteLine($"[{sesion}] {operacion.Name}({string.Join(", ", entradas.Select(p => Texto(valores[p.Position])))})");
    object resultado;
    try
    {
        if (operacion.Name != "ProgramLogin" && !servicio.Conectado) throw new FaultException("Debe iniciar sesión");
        resultado = operacion.Invoke(servicio, valores);
    }
    catch (Exception ex)
    {
        string motivo = (ex is TargetInvocationException ? ex.InnerException : ex).Message;
        Console.WriteLine($"[{sesion}] falla: {motivo}");
        return Message.CreateMessage(version, new FaultCode("Receiver"), motivo, null);
    }
    MemoryStream datos = new MemoryStream();
    using (XmlWriter escritor = XmlWriter.Create(datos))
    {
        escritor.WriteStartElement(operacion.Name + "Response", NS);
        if (operacion.ReturnType != typeof(void))
            Serializador(operacion.ReturnType, operacion.Name + "Result").WriteObject(escritor, resultado);
        foreach (ParameterInfo p in parametros.Where(p => p.ParameterType.IsByRef))
            Serializador(p.ParameterType, p.Name).WriteObject(escritor, valores[p.Position]);
        escritor.WriteEndElement();
    }
    datos.Position = 0;
    return Message.CreateMessage(version, contrato.ReplyAction, XmlReader.Create(datos));
}

DataContractSerializer Serializador(Type tipo, string nombre)
{
    return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, NS, new[] { typeof(object[]) });
}

string Texto(object valor)
{
    return valor is object[] lista ? "{" + string.Join(", ", lista.Select(Texto)) + "}" : valor?.ToString() ?? "null";
}

X509Certificate2 Certificado()
{
    using X509Store propios = new X509Store(StoreName.My, StoreLocation.CurrentUser, OpenFlags.ReadWrite);
    X509Certificate2 certificado = propios.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=127.0.0.1", true).FirstOrDefault(c => c.HasPrivateKey);
    if (certificado != null) return certificado;
    CertificateRequest pedido = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    certificado = pedido.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
    propios.Add(certificado);
    using X509Store raices = new X509Store(StoreName.Root, StoreLocation.CurrentUser, OpenFlags.ReadWrite);
    raices.Add(X509CertificateLoader.LoadCertificate(certificado.RawData));
    return certificado;
}
