/*
 * Holds a stored file's identifier, name, MIME type and raw bytes.
 */
namespace GarvoLin.DAL
{
    public class Anexo
    {
        public int idtArquivo { get; set; }

        public string nomeArquivo { get; set; }

        public string mimeType { get; set; }

        public byte[] byteArquivo { get; set; }
    }
}
