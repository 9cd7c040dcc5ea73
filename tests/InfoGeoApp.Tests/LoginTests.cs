/*
 * Tests of the login screen and of logout, each run on a new app and data folder from Telas. admin
 * logs in with today's short date as the password, and any other date fails.
 */
using Xunit;

namespace InfoGeoApp.Tests
{
    public class LoginTests : Telas
    {
        [Fact]
        public void Inicio_MostraLoginComAUltimaMatriculaDigitada()
        {
            // The matrícula is typed but Login is never tapped; after Iniciar restarts the app on
            // the same folder, the value appears again in the field.
            Executar("type usernameEntry 4321");
            Iniciar();

            Assert.Contains("usernameEntry (Matrícula): 4321", Executar("show"));
        }

        [Fact]
        public void Admin_ComADataDeHoje_AbreAsAbasSemBusca()
        {
            var tela = Entrar("admin", Hoje);

            Assert.Contains("abas: [Visita] | Histórico | Sobre", tela);
            Assert.Contains("[Buscar] desabilitado", tela);
        }

        [Fact]
        public void Admin_ComSenhaErrada_FalhaELimpaASenha()
        {
            var tela = Entrar("admin", "01/01/2000");

            Assert.Contains("Login falhou", tela);
            // The password field must render empty after the failure; carriage returns are removed
            // so the check holds with either line ending.
            Assert.Contains("passwordEntry (Senha): \n", tela.Replace("\r", ""));
        }

        [Fact]
        public void Logout_PedeConfirmacaoEVoltaAoLogin()
        {
            Entrar("admin", Hoje);

            // Cancelar keeps the user on the Sobre tab; only the second tap, answered with Ok,
            // returns to the login screen.
            Assert.Contains("== Sobre ==", Executar("tab Sobre", "tap logout.png", "answer Cancelar", "show"));
            var tela = Executar("tap logout.png", "answer Ok", "show");
            Assert.Contains("Deseja fazer logout do App?", tela);
            Assert.Contains("[Login]", tela);
        }
    }
}
