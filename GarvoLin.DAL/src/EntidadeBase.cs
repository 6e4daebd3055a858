using System.Collections.ObjectModel;
using System.Web;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Base for every entity, binding it to the SQL_GARVOLIN connection and carrying the shared call
    /// settings.
    /// </summary>
    public class EntidadeBase : DBHelper
    {

        public int pa_tp_filtro { get; set; } = 1;
        public EntidadeBase() : base("SQL_GARVOLIN")
        {
            /*
             * Todas as classes devem herdar esta classe no modelo 
             * public class GuiClas : EntidadeBase
             * Isto garantirá que a classse possui acesso (DAO) ao banco de dados
             */

        }


        public string funcao { get; set; }
        public string cd_idio { get; set; }

        public int pa_PageSize { get; set; }
        public int pa_PageNumber { get; set; }

        public SqlExecutionRetn SqlExecutionRtn { get; set; }

        /// <summary>
        /// A new collection is built on each read, so changes to it are not kept.
        /// </summary>
        public Collection<int> cSucesso => new Collection<int>() { 200, 202, 203, 204 };


    }
}
