/*
 * Carries the data for a hearing or court appearance: the case, court, office, correspondent and
 * client, held as plain properties with no behaviour. Almost every value is text, dates included.
 * So DataPauta, DataLimite, DataRegistro and DtAutorizacao are stored as strings and are never
 * parsed or checked here. There is no constructor, so reference properties start as null and
 * numeric ones start at 0.
 */
using System.Reflection.Emit;
using System.Collections.Generic;

namespace ralsaRa.Model
{
    public class Audiencia
    {
        public string DataRegistro { get; set; }
        public string DataPauta { get; set; }
        public string DataLimite { get; set; }
        public string Responsavel { get; set; }
        public string Subtipo { get; set; }
        public string Observacao { get; set; }
        /// <summary>
        /// The identifier is a string, while IDProc is an int?, so the two ids are not compared or
        /// converted here.
        /// </summary>
        public string ID { get; set; }
        public string NumeroProcesso { get; set; }
        public string ParteContraria { get; set; }
        public string HorarioPauta { get; set; }
        public string NomePreposto { get; set; }
        public string VaraTribunal { get; set; }
        public string EstadoAudencia { get; set; }
        public string ComarcaAudiencia { get; set; }
        public string Tribunal { get; set; }
        public string ComarcaProcesso { get; set; }
        public string EstadoProcesso { get; set; }
        public string Escritorio { get; set; }
        public string Cliente { get; set; }
        public string CNPJCliente { get; set; }
        public string CNPJEscritorio { get; set; }
        public string Contingencia { get; set; }
        public string AdvogadoProcesso { get; set; }
        public string CNPJEscritorioCorrespondente { get; set; }
        public string TipoParteContraria { get; set; }
        public string SetorInterno { get; set; }
        public string UserCadastro { get; set; }
        public string UserAtualizacao { get; set; }
        public string OrigemCadastro { get; set; }
        public string OrigemAtualizacao { get; set; }
        public string CodItem { get; set; }
        public string DescDiligencia { get; set; }

        public string DescNucleo { get; set; }

        public string NomeFantasia { get; set; }

        public string DtAutorizacao { get; set; }
        public string TribunalEndereco { get; set; }
        public string TribunalEnderecoNumero { get; set; }
        public string TribunalBairro { get; set; }
        public string TribunalComplemento { get; set; }
        public string TribunalCep { get; set; }

        public string NomeCorrespondente { get; set; }

        /// <summary>
        /// A plain bool, so it reads false when it is not set; ObrigarAvaliacaoPrepostoAC is
        /// nullable and can tell "not set" apart from false.
        /// </summary>
        public bool EnviaCorrespAC { get; set; }

        public int CodPaiDiligencia { get; set; }
        public string TipoDiligencia { get; set; }
        public string ValorContratado { get; set; }

        public string CodCorrespondente { get; set; }
        public string OAB { get; set; }
        public string OABCorrespondente { get; set; }

        public string EmailCorrespondente { get; set; }
        public string TelCorrespondente { get; set; }

        /// <summary>
        /// These integer codes default to 0 when they are not set, and nothing here tells that
        /// apart from a real code of 0.
        /// </summary>
        public int CodJurifyTipoAudiencia { get; set; }
        public int CodJurifyTipoDiligencia { get; set; }
        public int CodJurifyCompentecia { get; set; }

        public bool CobrancaAC { get; set; }

        public bool? ObrigarAvaliacaoPrepostoAC { get; set; }

        public string CPFResponsavel { get; set; }

        public string ProcEletronico { get; set; }

        public string TipoProcesso { get; set; }
        public int? IDProc { get; set; }

        /// <summary>
        /// Not initialized, so this list is null until someone assigns it; check for null before
        /// adding to it or looping over it.
        /// </summary>
        public List<DoctoDiligencias> ArquivosDiligencias { get; set; }

    }

   
}
