using Xunit;

namespace KactusClient.Tests
{
    public class AppServerProxyTests
    {
        private static AppServerProxy Conectar(AppServer servidor)
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver(servidor.Direccion, "KactusService");
            return proxy;
        }

        [Fact]
        public void ProgramLoginAceptaUsuarioYClaveYRechazaClaveVacia()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Conectar(servidor);
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out object datos, out string error));
            Assert.Equal("Usuario o clave inválidos", error);
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal("", error);
        }
    }
}
