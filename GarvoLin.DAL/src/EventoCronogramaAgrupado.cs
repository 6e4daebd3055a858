/*
 * Queries grouped schedule events by calling the stored procedure s140w1 with the filter values
 * set on this instance, returning the rows as a list of the same type. The filter properties and
 * the result columns share one class, so a caller sets cd_empresa, cd_unidade or fl_status and
 * then calls Select.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
    {
    public class EventoCronogramaAgrupado : EntidadeBase
        {
        /// <summary>
        /// empresa
        /// </summary>
        /// <value>(Nullable) = int</value>
        public Int32? cd_empresa { get; set; }
        /// <summary>
        /// Unidade
        /// </summary>
        /// <value>(Nullable) = int</value>
        public Int32? cd_unidade { get; set; }
        /// <summary>
        /// data_evento
        /// </summary>
        /// <value>not null = DateTime</value>
        public DateTime dt_evento { get; set; }
        /// <summary>
        /// Situação do evento
        /// </summary>
        /// <value>not null = string</value>
        public string fl_status { get; set; }
        /// <summary>
        /// Total de eventos por data
        /// </summary>
        /// <value>not null = int</value>
        public Int32 nr_eventos_data { get; set; }
        public List<EventoCronogramaAgrupado> Select()
            {
                DynamicParameters parms = new DynamicParameters();
                // When funcao is null or empty, the literal "SD" is sent in its place.
                parms.Add("funcao", string.IsNullOrEmpty(funcao)?"SD":funcao, DbType.String);

                // A null or non-positive code is left out: null > 0 is false, so cd_unidade = null
                // or 0 adds no parameter.
                if (cd_unidade > 0)
                    parms.Add("cd_unidade", cd_unidade, DbType.Int32);
                
                if (cd_empresa > 0)
                    parms.Add("cd_empresa", cd_empresa, DbType.Int32);

                // A null or empty status is not sent.
                if(!string.IsNullOrEmpty(fl_status))
                    parms.Add("fl_status", fl_status, DbType.String);

                
                try
                    {
                    return GetList<EventoCronogramaAgrupado>("s140w1", CommandType.StoredProcedure, parms);
                    }
                catch (Exception)
                    {
                        this.Dispose();
                        // Rethrows while keeping the original stack trace.
                        throw;
                    }
                finally
                    {
                        // Runs whether the list is returned or an exception leaves the method.
                        this.Dispose();
                    }
            }

        }
    }
