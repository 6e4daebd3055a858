/*
 * Reads message dispatch records through stored procedures, mapping each result row to a
 * MensageriaEnvio. Four read methods each build a small set of Dapper parameters from the key
 * fields. Each picks a default mode in funcao ("S", "K", "SF" or "KF") unless funcao is already
 * set. Each returns the first result set as a list or as a single row, and disposes the helper
 * afterwards.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class MensageriaEnvio : EntidadeBase
    {
        public int cd_mensageria_envio          { get; set; }
        public int cd_fluxo_mensageria          { get; set; }
        /// <summary>
        /// None of the nullable codes, nor the e-mail, date or message text, are sent as parameters
        /// by these methods; they are filled only from mapped rows.
        /// </summary>
        public int? cd_assinatura               { get; set; }
        public int? cd_usuario                  { get; set; }
        public int? cd_funcionario              { get; set; }
        public int? cd_unidade                  { get; set; }
        public int? cd_prestador                { get; set; }
        public int? cd_documento                { get; set; }
        public string email_destinatario        { get; set; }
        public DateTime data_envio              { get; set; }
        public string nm_mensageria             { get; set; }
        public string ds_mensageria             { get; set; }

        public List<MensageriaEnvio> Select()
        {
            DynamicParameters pars = new DynamicParameters();
            // A non-empty funcao replaces the default "S". For example, if funcao is still "KF"
            // from an earlier setting, Select sends "KF" instead.
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);

            if (cd_fluxo_mensageria > 0)
                pars.Add("cd_fluxo_mensageria", cd_fluxo_mensageria, DbType.Int32);

            try
            {
                // Only cd_fluxo_mensageria filters this call, and only when it is above zero;
                // otherwise just the mode is sent.
                return GetMultiple<MensageriaEnvio>("s_aut_110w1", CommandType.StoredProcedure, pars, gr => gr.Read<MensageriaEnvio>()).Item1.AsList();
            }
            catch (Exception e)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
            ;
        }

        public MensageriaEnvio SelectKey()
        {
            var pars = new DynamicParameters();

            // Defaults to mode "K" and filters by cd_mensageria_envio.
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String);

            if (cd_mensageria_envio > 0)
                pars.Add("cd_mensageria_envio", cd_mensageria_envio, DbType.Int32);
            try
            {
                // This lookup calls a procedure whose name differs from the other three methods.
                // FirstOrDefault yields null when no row comes back.
                var retorno = GetMultiple<MensageriaEnvio>("s_aut_s110w1", CommandType.StoredProcedure, pars, gr => gr.Read<MensageriaEnvio>()).Item1.FirstOrDefault();
                return retorno;
            }
            catch (Exception e)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
            ;
        }
        public List<MensageriaEnvio> SelectFluxos()
        {
            DynamicParameters pars = new DynamicParameters();
            // Defaults to mode "SF", and both key fields can narrow the list when they are above
            // zero.
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "SF", DbType.String);

            if (cd_mensageria_envio > 0)
                pars.Add("cd_mensageria_envio", cd_mensageria_envio, DbType.Int32);
            
            if (cd_fluxo_mensageria > 0)
                pars.Add("cd_fluxo_mensageria", cd_fluxo_mensageria, DbType.Int32);
            try
            {
                return GetMultiple<MensageriaEnvio>("s_aut_110w1", CommandType.StoredProcedure, pars, gr => gr.Read<MensageriaEnvio>()).Item1.AsList();
            }
            catch (Exception e)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
            ;
        }

        public MensageriaEnvio SelectKeyFluxo()
        {
            var pars = new DynamicParameters();

            // Defaults to mode "KF" and looks up a single row by cd_fluxo_mensageria.
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "KF", DbType.String);

            if (cd_fluxo_mensageria > 0)
                pars.Add("cd_fluxo_mensageria", cd_fluxo_mensageria, DbType.Int32);
            try
            {
                // Returns only the first row of the first result set, or null if it is empty.
                var retorno = GetMultiple<MensageriaEnvio>("s_aut_110w1", CommandType.StoredProcedure, pars, gr => gr.Read<MensageriaEnvio>()).Item1.FirstOrDefault();
                return retorno;
            }
            catch (Exception e)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
            ;
        }

    }
}
