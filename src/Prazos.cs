/*
 * Wide record holding two groups of fields: strings whose names end in _Prazos, and typed fields
 * using nullable DateTime, int and bool. Nothing ties the two groups together, so filling one
 * leaves the other at null. Only IdProc is a non-nullable int, so it reads zero when unset, while
 * every other number, date and flag here can be null.
 */
using System;

namespace ralsaRa.Model
{
    public class Prazos
    {
        public string dtCompromisso_Prazos { get; set; }
        public string horacompromisso_Prazos { get; set; }
        public string tipo_Prazos { get; set; }
        public string descricao_Prazos { get; set; }
        public string status_Prazos { get; set; }
        public string dtCadastro_Prazos { get; set; }
        public string usercadastro_Prazos { get; set; }
        public string dtConclusao { get; set; }
        public int IdProc { get; set; }
        public int? CodTipoPrazo { get; set; }
        public DateTime? DtCompromisso { get; set; }
        /// <summary>
        /// Hora is a full DateTime?, so a time of day always travels with a date part that callers
        /// must ignore or set.
        /// </summary>
        public DateTime? Hora { get; set; }
        public string Descricao { get; set; }
        public string UserCad { get; set; }
        public string Usuario { get; set; }
        public int? CodPublicacao { get; set; }
        public int? Peso { get; set; }
        public string Origem { get; set; }
        public DateTime? DataCad { get; set; }
        public DateTime? HoraCad { get; set; }
        public string Status { get; set; }
        public int? CodGrupoPrincipal { get; set; }
        public int? CodAdvogado { get; set; }
        /// <summary>
        /// Five separate nullable alert dates; each stays null until set.
        /// </summary>
        public DateTime? DtAlerta1 { get; set; }
        public DateTime? DtAlerta2 { get; set; }
        public DateTime? DtAlerta3 { get; set; }
        public DateTime? DtAlerta4 { get; set; }
        public DateTime? DtAlerta5 { get; set; }
        public string TipoAudiencia { get; set; }
        public int? IdLocal { get; set; }
        public bool? Peremptorio { get; set; }
        public string UserConclui { get; set; }
        public DateTime? DataConclui { get; set; }
        public long? IdExterno { get; set; }
    }
}
