/*
 * Reads and writes certificate records through two stored procedures: s480m1 for writes and s480w1
 * for reads. Each method builds Dapper DynamicParameters from the instance's own properties, so a
 * caller fills the fields it wants to save or filter on, then calls one method on that same
 * object. The inherited funcao code selects the procedure's branch, and each method supplies its
 * own default when funcao is empty. Read methods receive several result sets and join them in
 * memory, attaching company links or subscriptions with their users to each certificate. Every
 * method calls Dispose before returning or rethrowing.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// One instance acts as both the data row and the query's filter; funcao, Execute, GetMultiple,
    /// ToDataTable and Dispose are used unqualified and come from EntidadeBase.
    /// </summary>
    public class Certificado : EntidadeBase
    {
        #region Propriedades
        public int cd_certificado { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_usuario { get; set; }
        /// <summary>
        /// Passed to s480m1 by Save only when non-empty.
        /// </summary>
        public string cd_senha { get; set; }
        public string nm_referencia { get; set; }
        public string nr_documento { get; set; }
        public int cd_tipo_documento { get; set; }
        public string ds_tipo_documento { get; set; }
        /// <summary>
        /// Binary content; Save sends it only when the array is non-null and has at least one byte.
        /// </summary>
        public byte[] arquivo { get; set; }
        public byte[] assinatura_certificado { get; set; }
        /// <summary>
        /// DateTime.MinValue, the default for an unassigned field, is treated as "not set" and is
        /// not sent by Save.
        /// </summary>
        public DateTime dt_validade { get; set; }
        /// <summary>
        /// Nullable: a null value compares false against 0, so null and 0 both leave the company
        /// filter out of Select, SelectKey and SelectCombo.
        /// </summary>
        public int? cd_empresa { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_exclusivo_usuario { get; set; }
        public string fl_transmissao_eSocial { get; set; }
        public string fl_assinar_documento { get; set; }
        public int nr_empresas { get; set; }
        public int cd_tipo_inscricao_empresa { get; set; }
        public string nr_documento_empresa { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        #endregion

        #region FK
        public Assinatura Assinatura { get; set; }
        /// <summary>
        /// Filled by the read methods from the company result set; Save sends the whole list as a
        /// table-valued parameter.
        /// </summary>
        public List<CertificadoEmpresa> Empresas { get; set; }
        #endregion

        #region Operações básicas
        /// <summary>
        /// Sends the certificate and its company links to s480m1 in one call and returns the
        /// procedure's return code, message and id from its output parameters.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var _parameter = new DynamicParameters();

            // Defaults to "I" when funcao is null or empty; a caller-set funcao overrides it.
            _parameter.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "I", DbType.String);
            // Codes that are zero and strings that are null or empty are left out of the parameter
            // list entirely, so this method can never send them as zero or empty values.
            if (cd_certificado > 0)
                _parameter.Add("cd_certificado", cd_certificado, DbType.Int32);

            if (cd_usuario > 0)
                _parameter.Add("cd_usuario", cd_usuario, DbType.Int32);

            if (cd_assinatura > 0)
                _parameter.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (!string.IsNullOrEmpty(nm_referencia))
                _parameter.Add("nm_referencia", nm_referencia, DbType.String);
            
            if (cd_tipo_documento > 0)
                _parameter.Add("cd_tipo_documento", cd_tipo_documento, DbType.Int32);

            if (!string.IsNullOrEmpty(nr_documento))
                _parameter.Add("nr_documento", nr_documento, DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                _parameter.Add("fl_status", fl_status, DbType.String);

            // An unassigned date is MinValue; skipping it keeps that sentinel out of the call.
            if (dt_validade != DateTime.MinValue)
                _parameter.Add("dt_validade", dt_validade, DbType.DateTime);

            if (!string.IsNullOrEmpty(fl_exclusivo_usuario))
                _parameter.Add("fl_exclusivo_usuario", fl_exclusivo_usuario, DbType.String);

            if (!string.IsNullOrEmpty(fl_assinar_documento))
                _parameter.Add("fl_assinar_documento", fl_assinar_documento, DbType.String);

            if (!string.IsNullOrEmpty(fl_transmissao_eSocial))
                _parameter.Add("fl_transmissao_eSocial", fl_transmissao_eSocial, DbType.String);

            if (arquivo != null && arquivo.Length > 0)
                _parameter.Add("arquivo", arquivo, DbType.Binary);

            if (assinatura_certificado != null && assinatura_certificado.Length > 0)
                _parameter.Add("assinatura_certificado", assinatura_certificado, DbType.Binary);

            if (!string.IsNullOrEmpty(cd_senha))
                _parameter.Add("cd_senha", cd_senha, DbType.String);
            
            // Empresas becomes a DataTable through the inherited ToDataTable and travels as a
            // table-valued parameter; no type name is passed to AsTableValuedParameter.
            var tabela_certificado_empresa = ToDataTable(Empresas);
            _parameter.Add("tabela_certificado_empresa", tabela_certificado_empresa.AsTableValuedParameter());

            // Audit fields are always sent, even when they are zero or null, unlike the optional
            // fields above.
            _parameter.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            _parameter.Add("ts_user_manu", ts_user_manu, DbType.String);

            // Output parameters the procedure fills; return_msgm is limited to 255 characters.
            _parameter.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _parameter.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            _parameter.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);

            try
            {
                Execute("s480m1", CommandType.StoredProcedure, _parameter);
                // Dapper fills output values only once Execute has run, so they are read after the
                // call and not before.
                return new SqlExecutionRetn { return_code = _parameter.Get<int>("return_code"), return_msgm = _parameter.Get<string>("return_msgm"), return_id = _parameter.Get<int>("return_id") };
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// The "new" modifier hides the base Delete, so a call made through an EntidadeBase
        /// reference runs the base version and not this one.
        /// </summary>
        public new SqlExecutionRetn Delete()
        {
            var _parameter = new DynamicParameters();

            // Defaults to "D"; only the key and the audit fields are passed, and cd_certificado is
            // sent even when it is 0.
            _parameter.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "D", DbType.String);
            _parameter.Add("cd_certificado", cd_certificado, DbType.Int32);

            _parameter.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            _parameter.Add("ts_user_manu", ts_user_manu, DbType.String);

            _parameter.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _parameter.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            _parameter.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);

            try
            {
                Execute("s480m1", CommandType.StoredProcedure, _parameter);
                return new SqlExecutionRetn { return_code = _parameter.Get<int>("return_code"), return_msgm = _parameter.Get<string>("return_msgm"), return_id = _parameter.Get<int>("return_id") };
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Lists certificates matching whichever filter fields are set, each with its own company
        /// links attached.
        /// </summary>
        public List<Certificado> Select()
        {
            var _parameter = new DynamicParameters();
            // Defaults to "S", the same branch SelectCombo uses by default.
            _parameter.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);

            if (cd_assinatura > 0)
                _parameter.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_empresa > 0)
                _parameter.Add("cd_empresa", cd_empresa, DbType.Int32);

            if (!string.IsNullOrEmpty(nm_referencia))
                _parameter.Add("nm_referencia", nm_referencia, DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                _parameter.Add("fl_status", fl_status, DbType.String);

            if (!string.IsNullOrEmpty(fl_assinar_documento))
                _parameter.Add("fl_assinar_documento", fl_assinar_documento, DbType.String);

            if (!string.IsNullOrEmpty(fl_transmissao_eSocial))
                _parameter.Add("fl_transmissao_eSocial", fl_transmissao_eSocial, DbType.String);

            try
            {
                // s480w1 returns two result sets in order: certificates first, then
                // certificate-company rows.
                var returned = GetMultiple<Certificado, CertificadoEmpresa>("s480w1", CommandType.StoredProcedure, _parameter, gr => gr.Read<Certificado>(), gr => gr.Read<CertificadoEmpresa>());
                var _certificados = returned.Item1.AsList();
                var _empresas = returned.Item2.AsList();

                // Groups company rows by cd_certificado; for certificates 1 and 2 with company
                // rows for 1, 1 and 2, certificate 1 gets two links and certificate 2 gets one,
                // and a certificate with no match gets an empty list, not null.
                _certificados.ForEach(s => { s.Empresas = _empresas.Where(w => w.cd_certificado == s.cd_certificado).ToList(); });

                return _certificados;
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Loads a single certificate by key, optionally narrowed by company, or returns null when
        /// no row comes back.
        /// </summary>
        public Certificado SelectKey()
        {
            var _parameter = new DynamicParameters();
            // Defaults to "K", the key lookup branch.
            _parameter.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String);

            if (cd_certificado > 0)
                _parameter.Add("cd_certificado", cd_certificado, DbType.Int32);

            if (cd_empresa > 0)
                _parameter.Add("cd_empresa", cd_empresa, DbType.Int32);

            try
            {
                var returned = GetMultiple<Certificado, CertificadoEmpresa>("s480w1", CommandType.StoredProcedure, _parameter, gr => gr.Read<Certificado>(), gr => gr.Read<CertificadoEmpresa>());
                // SingleOrDefault throws if the first result set holds more than one row and
                // yields null if it is empty.
                var retorno = returned.Item1.SingleOrDefault();

                if (retorno != null)
                    retorno.Empresas = returned.Item2.AsList();

                return retorno;
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Lists certificates for the expiry service, each linked to its subscription, and that
        /// subscription to its responsible users.
        /// </summary>
        public List<Certificado> SelectServicoVencimento()
        {
            var _parameter = new DynamicParameters();
            // Defaults to "S15" and sends no filter parameters at all.
            _parameter.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S15", DbType.String);

            try
            {
                // Three result sets arrive in order: certificates, subscriptions, then users.
                var returned = GetMultiple<Certificado, Assinatura, Usuario>("s480w1", CommandType.StoredProcedure, _parameter,
                    gr => gr.Read<Certificado>(),
                    gr => gr.Read<Assinatura>(),
                    gr => gr.Read<Usuario>());

                var _certificado = returned.Item1.AsList();
                var _assinaturas = returned.Item2.AsList();
                var _usuarios = returned.Item3.AsList();

                // Users are first grouped under their subscription by cd_assinatura, so the
                // subscriptions attached in the next step already carry their user lists.
                _assinaturas.ForEach(s => s.UsuariosResponsaveis = _usuarios.Where(w => w.cd_assinatura == s.cd_assinatura).ToList());
                // Each certificate takes the first subscription with a matching cd_assinatura, or
                // null if none matches.
                _certificado.ForEach(s => s.Assinatura = _assinaturas.Where(w => w.cd_assinatura == s.cd_assinatura).FirstOrDefault());

                return _certificado;
            }
            catch (Exception ex)
            {
                Dispose();
                throw ex;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Same query and company grouping as Select, without the signing and eSocial flags, then
        /// narrowed to the current subscription.
        /// </summary>
        public List<Certificado> SelectCombo()
        {
            var _parameter = new DynamicParameters();
            _parameter.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);

            if (cd_assinatura > 0)
                _parameter.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_empresa > 0)
                _parameter.Add("cd_empresa", cd_empresa, DbType.Int32);

            if (!string.IsNullOrEmpty(nm_referencia))
                _parameter.Add("nm_referencia", nm_referencia, DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                _parameter.Add("fl_status", fl_status, DbType.String);

            try
            {
                var returned = GetMultiple<Certificado, CertificadoEmpresa>("s480w1", CommandType.StoredProcedure, _parameter, gr => gr.Read<Certificado>(), gr => gr.Read<CertificadoEmpresa>());
                var _certificados = returned.Item1.AsList();
                var _empresas = returned.Item2.AsList();

                _certificados.ForEach(s => { s.Empresas = _empresas.Where(w => w.cd_certificado == s.cd_certificado).ToList(); });

                // Keeps only certificates whose cd_assinatura equals this instance's; with
                // cd_assinatura 0 the filter was not sent, and only rows whose code is also 0
                // survive.
                var _lista = _certificados.Where(x => x.cd_assinatura == cd_assinatura).ToList();

                DataTable _data = new DataTable();
                _data.Columns.Add("cd_certificado");
                _data.Columns.Add("cd_assinatura");
                _data.Columns.Add("cd_usuario");
                _data.Columns.Add("nm_referencia");
                _data.Columns.Add("fl_status");

                foreach (var _crt in _lista)
                {
                    var _row = _data.NewRow();
                    _row["cd_certificado"] = _crt.cd_certificado;
                    _row["cd_assinatura"] = _crt.cd_assinatura;
                    _row["cd_usuario"] = _crt.cd_usuario;
                    _row["nm_referencia"] = _crt.nm_referencia;
                    _row["fl_status"] = _crt.fl_status;

                    _data.Rows.Add(_row);
                }

                return _lista;                
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }
        #endregion
    }
}
