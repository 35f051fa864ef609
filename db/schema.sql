-- db/schema.sql - the tables and columns that the ralsaRa / MAX code reads and writes (SQL Server, dbo schema).
-- Plain T-SQL: one CREATE TABLE per table, IDENTITY(1,1) PRIMARY KEY where the code reads the new key back.
-- Loaded by the SQL Server stand-in (stubs/sqlserver) into SQLite.

-- TbAcoes  (also: tbAcoes, tbacoes, [dbo].[TbAcoes])
-- used by: DAO.Publicacoes.cs GetTipoAcaoGeraPrazoPublicacao, IdentificaGrupo, GetEnviaPrazoAdvTipoNucleoByCodAcao; DAO.PrazosEAcoes.cs ListaAdvogados,
--    GetByCodTipoPublicacao, GetAcaoByID, GetAcaoByDescricao, ChecaReincidencia; DAO.SistemasTJEPublicacoesIncidentais.cs GetAllByCodClienteAndPosicaoEscritorio; DAO.ResponsaveisETiposPrazo.cs
--    GetAllPermissaoPrazoProcesso, GetPrazosAuxiliaresByPrazo, GetDiasByIdAcao
CREATE TABLE TbAcoes (
    CodAcoes                    int,
    DescAcoes                   nvarchar(255),
    PrazoParaConclusao          int,
    Status                      bit,                      -- (bool) cast
    Alerta                      nvarchar(max),
    AnexarDocumento             bit,
    IdTipoPrazoTotal            smallint,                 -- (short) cast
    CodPeso                     int,
    AplicavelConduta            bit,
    TipoAgendaAutomatica        nvarchar(50),
    Tipo                        nvarchar(50),
    Peremptorio                 bit,
    DespesaVinculada            int,
    IdPrazosAtaAC               int,
    EnviaPrazoAdvTipoNucleo     nvarchar(50),             -- 'A'/'J'/'M'/'N'
    AnexarAudCheck              bit,
    ContagemAutomaticaDiasPrazo bit,
    Reincidente                 bit,
    GeraPrazoPublicacao         bit,                      -- = 1
    LancarPrazoDefasado         bit                       -- ambiguous: selected, no matching property in Acoes
);

-- tbAcoesEtapaFluxoProcesso
-- used by: DAO.cs ConcluiConduta, GetDadosGeracaoAutomatica
CREATE TABLE tbAcoesEtapaFluxoProcesso (
    CodAcaoEtapaFluxoProcesso int,
    CodFluxoProcesso          int,
    DataConclusao             datetime                  -- written with DateTime.Now.ToString() (culture-dependent text)
);

-- TbAcoesNaturezaJuridica
-- used by: DAO.ResponsaveisETiposPrazo.cs GetAllPermissaoPrazoProcesso
CREATE TABLE TbAcoesNaturezaJuridica (
    CodAcoes           int,
    IdNaturezaJuridica int
);

-- tbAdvogadoGrupo
-- used by: DAO.Publicacoes.cs getIdentificaCodNucleoAdv; DAO.PrazosEAcoes.cs ListaAdvogados
CREATE TABLE tbAdvogadoGrupo (
    CodAdvogado int,
    CodGrupo    int,
    CodCliente  int,
    IdNucleo    int
);

-- tbAdvogados  (also: tbadvogados, TbAdvogados)
-- used by: DAO.Processo.cs GetProcesso; DAO.Publicacoes.cs getIdentificaCodNucleoAdvP, getIdentificaCodNucleoAdv; DAO.PrazosEAcoes.cs ListaAdvogados; DAO.DiligenciasECustas.cs
--    GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.CadastroProcesso.cs GetAdvogadoByNome; DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis, GetAdvByLogin
CREATE TABLE tbAdvogados (
    CodAdvogado  int,
    NomeAdvogado nvarchar(255),
    OAB          nvarchar(255),
    Seccional    nvarchar(50),
    UserAdv      nvarchar(255),
    Tipo         nvarchar(50),             -- 'Advogado'
    Status       nvarchar(50),             -- 'Ativo'
    IdNucleo     int,
    Capacit      int                       -- ambiguous: IsNull(Capacit,0) + Convert.ToInt32
);

-- TbAdvogadosClientes
-- used by: DAO.PrazosEAcoes.cs ListaAdvogados
CREATE TABLE TbAdvogadosClientes (
    Id          int,
    CodAdvogado int,
    CodCliente  int
);

-- TbAdvogadosMaterias
-- used by: DAO.PrazosEAcoes.cs ListaAdvogados
CREATE TABLE TbAdvogadosMaterias (
    IdAdvogadosClientes int,
    IdMateria           int,
    Status              bit                       -- ambiguous: only = 1
);

-- TbAdvogadosUFs
-- used by: DAO.PrazosEAcoes.cs ListaAdvogados
CREATE TABLE TbAdvogadosUFs (
    CodAdvogado int,
    IdEstado    int,
    Status      bit                       -- ambiguous: only = 1
);

-- TbAlteracaoFaseProcessual
-- used by: DAO.cs GetAlteracoesFases
CREATE TABLE TbAlteracaoFaseProcessual (
    IDProc        int,
    CodFaseAtual  int,                      -- ambiguous: Convert.ToString
    CodFaseAntigo int,                      -- ambiguous: Convert.ToString
    DtInicioFase  datetime,                 -- BETWEEN date params
    DtFimFase     datetime                  -- IS NULL only
);

-- TbAndamentoContrato
-- used by: Repository.cs CadastrarAndamento
CREATE TABLE TbAndamentoContrato (
    Id                           int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    ID_Solicitacao               int,
    IdUsuario                    int,
    Data                         datetime,
    ResponsavelAnterior          int,
    ResponsavelNovo              int,
    ID_StatusSolicitacaoAnterior int,
    ID_StatusSolicitacaoNovo     int,
    Observacao                   nvarchar(max)
);

-- TbAndamProcessual  (also: tbAndamProcessual, [dbo].[TbAndamProcessual], dbo.TbAndamProcessual)
-- used by: DAO.cs InsereAndamentosProcesso, VerificaAndamentoLancada, VerificaAndamentoLancadaNoProcessoByCodAndamentoAndIdproc,
--    VerificarExistenciaAndamentoPasta, VerificarExistenciaAndamentoPastaPublicacao; DAO.Processo.cs GetListaAndamentosProcesso; DAO.Publicacoes.cs
--    VerificaAndamentoDataPublicacao; DAO.PrazosEAcoes.cs InsereAndamento, InvalidaAndamento; DAO.DiligenciasECustas.cs GetIdAndamentoByIdProcAndCodPublicacao; DAO.SistemasTJEPublicacoesIncidentais.cs
--    CancelarLiberacaoAutomaticaAndamentoAtos
CREATE TABLE TbAndamProcessual (
    ID                                              int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereAndamentosProcesso / InsereAndamento
    IdProc                                          int,
    Data                                            datetime,
    Texto                                           nvarchar(max),
    CodAndamento                                    int,
    IdUserInclui                                    int,
    Status                                          nvarchar(50),             -- 'Válido'/'Inválido'
    DataInclui                                      datetime,
    HoraInclui                                      datetime,                 -- Convert.ToDateTime / DateTime param
    UserCadastra                                    nvarchar(255),
    Origem                                          nvarchar(50),
    IdCondutaQRCode                                 int,
    IdExterno                                       bigint,                   -- long?
    CodPublicacao                                   int,
    RandomRobo                                      int,
    TipoImportacao                                  nvarchar(50),
    StatusRobo                                      nvarchar(50),
    Ordem                                           int,                      -- (int?) cast
    DataAltera                                      datetime,
    IdUserAltera                                    int,
    UserAltera                                      nvarchar(255),
    DtLibera                                        datetime,
    UserLibera                                      nvarchar(255),
    EnviadoNectar                                   nvarchar(50),             -- ambiguous: Convert.ToString (could be bit)
    Hon_Pendente                                    nvarchar(50),             -- string param
    LiberacaoAutomaticaCodAndamProcessual           int,
    LiberacaoAutomaticaIdPrazo                      int,
    LiberacaoAutomaticaIdJustificativaPrazoProcesso int
);

-- TbAnexosSolicitaContratos
-- used by: Repository.cs RecuperarStatusSolicitacaoContrato, RecuperarListaArquivosSolicitacaoByID
CREATE TABLE TbAnexosSolicitaContratos (
    ID_Solicitacao      int,
    Bucket_Name         nvarchar(255),
    NomeArquivoBucketS3 nvarchar(255),
    Status              bit                       -- ambiguous: only = 1
);

-- TbArquivosProcesso
-- used by: DAO.cs AtualizaArquivo, GetDadosGeracaoAutomatica; DAO.LogsESolicitacoes.cs mudarEnviarPortalParaSim; DAO.WebJur.cs GetProcessosWebJur, Get_LinkBy_IdIdDiligencia,
--    Get_NRDOCS_ByIdIdDiligencia
CREATE TABLE TbArquivosProcesso (
    Id                           int IDENTITY(1,1) PRIMARY KEY,
    IdProc                       int,
    Pasta                        int,
    IdConduta                    int,
    IdAndamento                  int,
    CodTipoAndamento             int,
    IdDiligencia                 int,
    IdJustificativaPrazoProcesso int,
    NomeArquivo                  nvarchar(255),
    NomeArquivoWeb               nvarchar(255),
    BucketName                   nvarchar(255),            -- (String) cast
    NomeArquivoBucketS3          nvarchar(255),            -- (String) cast
    IdArquivosSistema            int,                      -- ambiguous: Int32.TryParse(ToString())
    Ordem                        int,
    DtUpload                     datetime,                 -- ORDER BY only
    IdStatusGED                  int,                      -- = 1
    EnviarPortal                 bit,                      -- = 1
    DtEnviarPortal               datetime,
    IdUserEnviarPortal           int
);

-- tbCidades
-- used by: DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID
CREATE TABLE tbCidades (
    IdCidade int
);

-- tbclassificacao
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE tbclassificacao (
    CodClassificacao  int,
    DescClassificacao nvarchar(255)
);

-- TbClientes  (also: tbClientes, tbclientes)
-- used by: DAO.Processo.cs GetProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.WebJur.cs GetProcessosWebJur; DAO.SistemasTJEPublicacoesIncidentais.cs ObterTodosOsProcessos
CREATE TABLE TbClientes (
    IdCliente                  int,
    Nome                       nvarchar(255),
    NomeInterno                nvarchar(255),
    CNPJ                       nvarchar(255),
    CPF                        nvarchar(255),
    CobrancaAC                 bit,                      -- Dapper -> bool
    ObrigarAvaliacaoPrepostoAC bit                       -- Dapper -> bool?
);

-- TbClientesNucleos
-- used by: DAO.LogsESolicitacoes.cs ChecaClienteNucleo
CREATE TABLE TbClientesNucleos (
    Id        int,
    IdCliente int,
    IdNucleo  int
);

-- TbCobrancasCobMais  (also: dbo.TbCobrancasCobMais)
-- used by: DAO.DiligenciasECustas.cs InsereInfosCobrancaCobMais
CREATE TABLE TbCobrancasCobMais (
    Id            int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name: SCOPE_IDENTITY(), key column never named
    PastaContrato int,
    IDCON_CON     int,
    IDEMP_CON     int,
    CREDOR        nvarchar(255),
    CGCPF_DEV     nvarchar(50),
    NOME_DEV      nvarchar(255),
    Carteira      nvarchar(255),
    Contrato      nvarchar(255),
    SituacaoFicha nvarchar(255),
    DataSituacao  datetime,                 -- ambiguous: written from a C# string (DateTime.Now.ToString(), culture-dependent)
    Agendamento   datetime,                 -- ambiguous: as DataSituacao
    DataInclusao  datetime,                 -- ambiguous: as DataSituacao
    DiasAtraso    decimal(18,2),            -- ambiguous: C# decimal, may be int
    Saldo         decimal(18,2),            -- C# decimal (SaldoDevedor)
    Mercadoria    nvarchar(255),
    Segmentacao   nvarchar(255),
    Operador      nvarchar(255)
);

-- tbComarcas  (also: tbcomarcas, TbComarcas)
-- used by: DAO.Processo.cs GetProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.WebJur.cs GetProcessosWebJur; DAO.InfoComplementar.cs GetCodEstadoByProcesso;
--    DAO.SistemasTJEPublicacoesIncidentais.cs ObterTodosOsProcessos
CREATE TABLE tbComarcas (
    IdComarca   int,
    NomeComarca nvarchar(255),
    UF          nvarchar(2)               -- joined to tbEstado.SiglaEstado
);

-- tbCorrespondentes  (also: tbcorrespondentes, TbCorrespondentes)
-- used by: DAO.Processo.cs GetProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.WebJur.cs GetProcessosWebJur
CREATE TABLE tbCorrespondentes (
    CodCorrespondente  smallint,                 -- Correspondentes.CodCorrespondente is short
    NomeCorrespondente nvarchar(255),
    CPF                nvarchar(255),
    OAB                nvarchar(255),
    EnviaCorrespAC     bit,                      -- Dapper -> bool
    ClienteExterno     bit,                      -- = 1
    CorrespVirtual     bit,                      -- = 1
    Status             nvarchar(50)              -- 'Ativo'
);

-- TbCustasProcessuais  (also: tbCustasProcessuais, TbcustasProcessuais, [dbo].[TbCustasProcessuais])
-- used by: DAO.Processo.cs GetListaCustasProcesso; DAO.DiligenciasECustas.cs InsereCustaProcessualFaturamentoCobMais, InsereCustaProcessual; DAO.LogsESolicitacoes.cs AprovarCusta; DAO.WebJur.cs
--    GetCustasByIdDiligenciaByIdProc
CREATE TABLE TbCustasProcessuais (
    ID                   int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereCustaProcessual*
    IDProc               int,
    Pasta                int,                      -- ambiguous: Custas.Pasta int?, but written from Custa.Pasta (string)
    Descricao            nvarchar(max),
    Data                 datetime,
    Valor                decimal(18,2),            -- ambiguous: Convert.ToDouble / (decimal) after CONVERT(decimal); written from a string in CobMais insert
    Status               nvarchar(50),             -- 'A'
    Obs                  nvarchar(max),
    Tipo                 nvarchar(50),             -- compared to 'Honorários'
    UserCadastro         nvarchar(255),
    StatusCompPgto       nvarchar(50),             -- selected but never read in C#: type guessed from name
    Dt_CompPgto          datetime,                 -- selected but never read in C#: type guessed from name
    NumDoc               nvarchar(255),
    NumDocCP             nvarchar(255),
    DtPgtoCP             datetime,
    DtPgtoCR             datetime,
    BloqueioCR           nvarchar(50),             -- 'Não'
    CodMotivoBloqueio    int,
    MotivoBloqueio       nvarchar(255),
    IdDespesa            int,
    Dt_Libera            datetime,                 -- (DateTime?) cast
    UserLibera           nvarchar(255),
    Origem               nvarchar(50),
    DtPrevPagto          datetime,
    UserBloqueio         nvarchar(255),
    DtBloqueio           datetime,
    UserCancelaCP        nvarchar(255),
    DtCancelaCP          datetime,
    NumGuia              int,                      -- ambiguous: MAX(NumGuia)+1, but Custas.NumGuia is string
    DtVencimento         datetime,
    NumeroDocumento      nvarchar(255),
    NumeroCodBarras      nvarchar(255),
    PrestacaoContas      bit,                      -- ambiguous: written as 'true'/'false' strings
    Urgente              bit,                      -- bool param
    IdExterno            bigint,                   -- long?
    CodStatusCIGAM       int,                      -- = 3
    CodRegistroExternoCP nvarchar(255),
    CodRegistroExternoCR nvarchar(255),
    IdDiligencia         int,                      -- (int?) cast
    CodCorrespondente    int,                      -- CONVERT(Integer, ...)
    VlrRepasseCorresp    decimal(18,2)             -- CONVERT(decimal, ...)
);

-- TbDespesas  (also: tbDespesas, tbdespesas)
-- used by: DAO.cs GetCodCorrespondenteByProcesso; DAO.Processo.cs GetDadosDiligencia; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.WebJur.cs
--    GetProcessosWebJur, GetDiligenciaByID, GetDiligenciaBiOS_PastaWebJur
CREATE TABLE TbDespesas (
    IdDespesa         int,
    Despesa           nvarchar(255),
    TipoDiligencia    nvarchar(255),            -- Dapper -> string
    CodJurify         int,                      -- Dapper -> int
    AutorizadoLider   bit,                      -- Dapper -> bool
    AutorizadoValnoto bit,                      -- ambiguous: selected but DadosDiligencia has no such property (has AutorizadoNelp)
    Urgente           nvarchar(50)              -- (String) cast in GetProcessosWebJur although it looks like a flag
);

-- tbDiarioPublicacaoNaoEnviaLia
-- used by: DAO.DiligenciasECustas.cs GetDiariosNaoEnviaLia
CREATE TABLE tbDiarioPublicacaoNaoEnviaLia (
    Diario nvarchar(255),
    Status bit                       -- ambiguous: only = 1
);

-- tbDiligencias  (also: tbdiligencias, [dbo].[tbDiligencias])
-- used by: DAO.cs InsereDiligencia, ConcluiDiligencia, ReprovarDiligencia, VerificaDiligenciaLancada; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID,
--    GetDiligenciaEditadaByID, GetCodPai; DAO.WebJur.cs GetProcessosWebJur, GetDiligenciaByID, GetDiligenciaBiOS_PastaWebJur,
--    AtualizarStatusDiligenciaWebJur, AtualizarSolicitaDiligenciaWebJur
CREATE TABLE tbDiligencias (
    Id                 int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereDiligencia
    IdProc             int,
    Data               datetime,
    Hora               datetime,                 -- CONVERT(char(6), D.Hora, 108)
    Descricao          nvarchar(max),
    DataLimite         datetime,
    UserCadastro       nvarchar(255),
    IdDespesa          int,                      -- (Int32) cast
    IdCorrespondente   int,                      -- (Int32) cast; joined to smallint CodCorrespondente
    Status             nvarchar(50),             -- 'Pendente'/'Concluído'/'Reprovado'/'Em andamento'/'Cancelado'
    Obs                nvarchar(max),
    ObsCorresp         nvarchar(max),
    IdCondutaQRCode    int,
    Instancia          int,
    CategoriaPE        int,
    TipoPeticao        int,
    Origem             nvarchar(50),
    Autorizado         nvarchar(50),             -- 'Sim' or NULL
    AutorizadoNelp     nvarchar(50),             -- 'Sim' or NULL
    UserConclui        nvarchar(255),
    DataConclusao      datetime,
    OrigemAtualizacao  nvarchar(50),
    UserReprova        nvarchar(255),
    CodMotReprova      int,
    MotivoReprova      nvarchar(max),
    DataReprova        datetime,
    StatusWebJur       nvarchar(50),             -- 'E'/'B'; (String) cast
    HoraAutorizado     datetime,
    DataNelpAutoriza   datetime,
    UserAlteraAnd      nvarchar(255),
    UserRespDiligencia nvarchar(255),            -- joined to tbUsuarios.Login
    IdItemAC           int,                      -- CAST(... AS VARCHAR(50)); = 0
    VlrContratado      float,                    -- (Double) cast in DAO.WebJur.cs
    IdLocal            int,
    IdPrazos           int
);

-- tbDoctoDiligencia
-- used by: DAO.DiligenciasECustas.cs GetAllSelecionadasByIdDiligencia
CREATE TABLE tbDoctoDiligencia (
    ID                    int,
    IdDiligencia          int,
    IdTipoDoctoDiligencia int
);

-- tbDocumentosFluxoProcesso
-- used by: DAO.cs GetDadosGeracaoAutomatica
CREATE TABLE tbDocumentosFluxoProcesso (
    CodFluxoProcesso  int,
    CodTipoDiligencia int,                      -- Dapper -> int
    CodTipoAndamento  int,
    TextoAndamento    nvarchar(max),
    Instancia         int,                      -- Dapper -> int
    CategoriaPE       int,                      -- Dapper -> int
    TipoPeticao       int,                      -- Dapper -> int
    Status            bit                       -- ambiguous: only = 1
);

-- TbEncerramentos
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE TbEncerramentos (
    CodEncerramento  int,
    DescEncerramento nvarchar(255)
);

-- TbEnderecosCobrancasCobMais  (also: dbo.TbEnderecosCobrancasCobMais)
-- used by: DAO.DiligenciasECustas.cs InsereEnderecosCobrancasCobMais
CREATE TABLE TbEnderecosCobrancasCobMais (
    Id                int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    NOME_DEV          nvarchar(255),
    CGCPF_DEV         nvarchar(50),
    LOGRA_END         nvarchar(255),
    NUMER_END         nvarchar(50),
    BAIRR_END         nvarchar(255),
    COMPL_END         nvarchar(255),
    CIDAD_END         nvarchar(255),
    CEP_END           nvarchar(50),
    ESTD              nvarchar(50),
    IdCobrancaCobMais int
);

-- tbEstado
-- used by: DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.WebJur.cs GetProcessosWebJur; DAO.InfoComplementar.cs GetCodEstadoByProcesso
CREATE TABLE tbEstado (
    IdEstado    int,
    SiglaEstado nvarchar(2)
);

-- tbEstruturaOrganizacional
-- used by: Repository.cs GetEstruturaOrganizacionalByDesc
CREATE TABLE tbEstruturaOrganizacional (
    CodEstruturaOrganizacional int,
    Descricao                  nvarchar(255),
    Status                     bit                       -- ambiguous: only = 1
);

-- tbfasescobranca
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE tbfasescobranca (
    CodFase int,
    Fase    nvarchar(255)
);

-- TbFasesProc
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE TbFasesProc (
    CodFaseProc  int,
    DescFaseProc nvarchar(255)
);

-- TbFeriadoNacional
-- used by: DAO.ResponsaveisETiposPrazo.cs GetAllFeriados
CREATE TABLE TbFeriadoNacional (
    Dia       int,                      -- ambiguous: FeriadoNacional class not in src
    Mes       int,                      -- ambiguous: FeriadoNacional class not in src
    Descricao nvarchar(255),
    Status    bit,
    Recesso   bit
);

-- tbfiliais
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE tbfiliais (
    IdFilial int,
    Nome     nvarchar(255)
);

-- TbGrupoIP
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE TbGrupoIP (
    CodGrupoIP   int,
    LetraGrupoIp nvarchar(255),
    DescGrupoIp  nvarchar(255)
);

-- tbGrupoPrazo
-- used by: DAO.Publicacoes.cs IdentificaGrupo
CREATE TABLE tbGrupoPrazo (
    CodGrupo  int,
    DescGrupo nvarchar(255)
);

-- TbInfoComplementarCustas
-- used by: DAO.InfoComplementar.cs SalvarCustasTbInfoComplementarCustas
-- note: every parameter is bound with .ToString() (DynamicParameters)
CREATE TABLE TbInfoComplementarCustas (
    IdInfoComplementarCustas int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY(); name from model class TbInfoComplementarCustas
    Id                       int,                      -- Custa.Id bound as string
    CobrancaDe               nvarchar(255),
    Data                     nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    Valor                    nvarchar(255),            -- bound as decimal?.ToString(): text in the caller's culture
    Reembolsavel             nvarchar(255),
    Obs                      nvarchar(max),
    NumeroDocumento          nvarchar(255),
    Tipo                     nvarchar(255),
    NumeroGuia               nvarchar(255),
    Finalidade               nvarchar(255),
    Especificacao            nvarchar(255),
    FormaLiquidacao          nvarchar(255),
    Cliente                  nvarchar(255),
    CnpjCliente              nvarchar(255),
    NumeroCodBarras          nvarchar(255),
    TipoDocumentoCusta       nvarchar(255),
    RequerAprovacao          nvarchar(255),
    NomeArquivo              nvarchar(255),
    BucketName               nvarchar(255),
    DescArquivo              nvarchar(255),
    Comarca                  nvarchar(255),
    UFProcesso               nvarchar(255),
    NumProcessoCNJ           nvarchar(255),
    ParteContraria           nvarchar(255),
    CnpjParteContraria       nvarchar(255),
    AcaoAjuizada             nvarchar(255),
    PoloCliente              nvarchar(255),
    DtVencimento             nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    Carteira                 nvarchar(255),
    TipoContrato             nvarchar(255),
    Contrato                 nvarchar(255),
    Nucleo                   nvarchar(255),
    PrestacaoContas          nvarchar(255),
    AgenciaParteContraria    nvarchar(255),
    ContaParteContraria      nvarchar(255),
    NumeroDocumentoCP        nvarchar(255),
    NumeroDocumentoCR        nvarchar(255),
    DataPagamentoCR          nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    DataPagamentoCP          nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    LinkDocumento            nvarchar(255),
    CodRegistroExternoCP     nvarchar(255),
    CodRegistroExternoCR     nvarchar(255),
    MotivoCancelamento       nvarchar(255),
    MotivoReprovacao         nvarchar(255),
    Pasta                    nvarchar(255),
    UserCadastro             nvarchar(255),
    Status                   nvarchar(255),
    Urgente                  bit,                      -- bound as bool.ToString() ('True'/'False')
    DtLibera                 nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    UserLibera               nvarchar(255),
    BloqueioCR               nvarchar(255),
    MotivoBloqueio           nvarchar(255),
    UserBloqueio             nvarchar(255),
    DtBloqueio               nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    UserCancela              nvarchar(255),
    DtCancela                nvarchar(255),            -- ambiguous: date held as string in model and bound as string (datetime possible)
    Origem                   nvarchar(255),
    DebitDeposito            nvarchar(255),
    Banco                    nvarchar(255),
    Agencia                  nvarchar(255),
    Conta                    nvarchar(255),
    ContaPoupanca            nvarchar(255),
    Favorecido               nvarchar(255),
    FavorecidoDoc            nvarchar(255),
    Competencia              nvarchar(255),
    CnpjEnvolvido            nvarchar(255)
);

-- TbInfoComplementarDocumento
-- used by: DAO.InfoComplementar.cs SalvarDocumentoTbInfoComplementarDocumento
CREATE TABLE TbInfoComplementarDocumento (
    Id                       int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    IdInfoComplementarCustas int,
    Pasta                    nvarchar(255),            -- ambiguous: Documento class not in src
    TipoDocumento            nvarchar(255),
    NomeArquivo              nvarchar(255),
    NomeArquivoWeb           nvarchar(255),
    DtCadastro               datetime,                 -- ambiguous: Documento class not in src
    UserCadastro             nvarchar(255),
    AccessKeyID              nvarchar(255),
    SecretAccessKeyID        nvarchar(255),
    Region                   nvarchar(50),
    BucketName               nvarchar(255),
    HostFTP                  nvarchar(255),
    UsuarioFTP               nvarchar(255),
    SenhaFTP                 nvarchar(255),
    PastaFTP                 nvarchar(255)
);

-- TbInstancias
-- used by: DAO.WebJur.cs GetProcessosWebJur
CREATE TABLE TbInstancias (
    Id        int,
    Descricao nvarchar(255)
);

-- tbItemTipoPrazo
-- used by: DAO.ResponsaveisETiposPrazo.cs GetPrazosAuxiliaresByPrazo
-- note: unqualified Alerta in GetPrazosAuxiliaresByPrazo is taken from TbAcoes; adding Alerta here would make it ambiguous
CREATE TABLE tbItemTipoPrazo (
    Id                  int,
    CodTipo             int,
    CodTipoPrazo        int,
    Dias                int,
    PeremptorioAuto     bit,                      -- Dapper -> bool?
    FlagTipoDispensa    bit,                      -- Dapper -> bool?
    FlagGerarDtCadastro bit                       -- Dapper -> bool?
);

-- tbItemTipoPrazoPrincipal
-- used by: DAO.ResponsaveisETiposPrazo.cs GetPrazosByCodTipoPrazo
CREATE TABLE tbItemTipoPrazoPrincipal (
    Id           int,
    CodPrazoPai  int,
    CodTipoPrazo int
);

-- tbItensSolicitacoesCadastro
-- used by: DAO.LogsESolicitacoes.cs GetNumeroSolicitacaoByNumeroDiverso, GetNumeroSolicitacaoByCNJ
CREATE TABLE tbItensSolicitacoesCadastro (
    CodSolicitacao int,
    NumeroDiverso  nvarchar(255),
    NumProcessoCNJ nvarchar(255)
);

-- tbJurisdicao  (also: tbjurisdicao)
-- used by: DAO.Processo.cs GetProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID
CREATE TABLE tbJurisdicao (
    CodJurisdicao  int,
    DescJurisdicao nvarchar(255),
    CodJurify      int                       -- Dapper -> int
);

-- tbjustificativaprazoprocesso  (also: [dbo].[tbjustificativaprazoprocesso])
-- used by: DAO.cs InsereJustificativaProcesso, VerificaJustificativaLancada
CREATE TABLE tbjustificativaprazoprocesso (
    IdJustificativaPrazoProcesso int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereJustificativaProcesso
    IdPrazo                      int,
    DataJustificativa            datetime,
    IdTipoJustificativa          int,
    IdUserJustificativa          int,
    IdAndamento                  int,
    IdDiligencia                 int,
    TextoJustificativa           nvarchar(max),
    TextoPadraoJustificativa     nvarchar(max),
    IdCondutaQRCode              int,
    Origem                       nvarchar(50)
);

-- tbLocalAudiencia
-- used by: DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.ResponsaveisETiposPrazo.cs GetIdLocalByNome
CREATE TABLE tbLocalAudiencia (
    Id          int,                      -- must be the FIRST column: SELECT * read with Query<int?> in GetIdLocalByNome
    Descricao   nvarchar(255),
    Endereco    nvarchar(255),
    Numero      nvarchar(50),
    Bairro      nvarchar(255),
    Complemento nvarchar(255),
    Cep         nvarchar(50),
    IdCidade    int,
    IdEstado    int
);

-- tbLogsCadastrosAPI  (also: dbo.tbLogsCadastrosAPI)
-- used by: DAO.LogsESolicitacoes.cs InsereLogCadastrosAPI
CREATE TABLE tbLogsCadastrosAPI (
    Id             int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    Pasta          int,
    CNJ            nvarchar(255),
    TipoTransacao  nvarchar(255),
    DtLog          datetime,
    MotivoErro     nvarchar(max),
    JsonRequisicao nvarchar(max),
    Status         bit                       -- toStringSQL(bool) -> 1/0
);

-- tbLogsDiligenciaDisponibilizadaWebJurAPI  (also: dbo.tbLogsDiligenciaDisponibilizadaWebJurAPI)
-- used by: DAO.LogsESolicitacoes.cs InseretbLogsDiligenciaDisponibilizadaWebJurAPI
CREATE TABLE tbLogsDiligenciaDisponibilizadaWebJurAPI (
    Id             int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    TipoTransacao  nvarchar(255),
    DtLog          datetime,
    DescLog        nvarchar(max),
    Motivo         nvarchar(max),
    JsonRequisicao nvarchar(max),
    Status         bit                       -- toStringSQL(bool) -> 1/0
);

-- tbLogsDiligenciaWebJurAPI  (also: dbo. tbLogsDiligenciaWebJurAPI)
-- used by: DAO.LogsESolicitacoes.cs InseretbLogsDiligenciaWebJurAPI
CREATE TABLE tbLogsDiligenciaWebJurAPI (
    Id             int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    Pasta          int,
    IdDiligencia   int,                      -- written as a quoted literal '{1}'
    TipoTransacao  nvarchar(255),
    DtLog          datetime,
    DescLog        nvarchar(max),
    MotivoErro     nvarchar(max),
    JsonRequisicao nvarchar(max),
    Status         bit                       -- toStringSQL(bool) -> 1/0
);

-- tbLogsProcessosDiariosAPI  (also: dbo.tbLogsProcessosDiariosAPI)
-- used by: DAO.LogsESolicitacoes.cs InseretbLogsProcessosDiariosAPI
CREATE TABLE tbLogsProcessosDiariosAPI (
    Id             int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    TipoTransacao  nvarchar(255),
    DtLog          datetime,
    DescLog        nvarchar(max),
    Motivo         nvarchar(max),
    JsonRequisicao nvarchar(max),
    Status         bit                       -- toStringSQL(bool) -> 1/0
);

-- tbLogsProcessosDisponibilizadosAPI  (also: dbo.tbLogsProcessosDisponibilizadosAPI)
-- used by: DAO.LogsESolicitacoes.cs InseretbLogsProcessosDisponibilizadosAPI
CREATE TABLE tbLogsProcessosDisponibilizadosAPI (
    Id             int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    TipoTransacao  nvarchar(255),
    DtLog          datetime,
    DescLog        nvarchar(max),
    Motivo         nvarchar(max),
    JsonRequisicao nvarchar(max),
    Status         bit                       -- toStringSQL(bool) -> 1/0
);

-- tbMotivoBloqueioCR
-- used by: DAO.Processo.cs GetListaCustasProcesso
CREATE TABLE tbMotivoBloqueioCR (
    Id         int,
    DescMotivo nvarchar(255)
);

-- tbMotivosRepDiligencia
-- used by: DAO.cs GetIdMotivoReprovacao
CREATE TABLE tbMotivosRepDiligencia (
    Id        int,                      -- ASSUMED: SELECT * read with QueryFirstOrDefault<int>, so the first column must be an int
    Descricao nvarchar(255)
);

-- TbNaturezaJuridica
-- used by: DAO.LogsESolicitacoes.cs GetIdNaturezaJuridicaByDesc; DAO.ResponsaveisETiposPrazo.cs GetListaNaturezaJuridica, ConsideraDtRecesso, ChecaIdNaturezaJuridica
CREATE TABLE TbNaturezaJuridica (
    Id                 int,
    Descricao          nvarchar(255),
    Status             bit,                      -- ambiguous: only = 1
    ConsideraDtRecesso bit                       -- Query<bool>
);

-- TbOcorrenciasCobrancasCobMais  (also: dbo.TbOcorrenciasCobrancasCobMais)
-- used by: DAO.DiligenciasECustas.cs InsereOcorrenciasCobrancasCobMais
CREATE TABLE TbOcorrenciasCobrancasCobMais (
    Id                int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name
    Descr_OCO         nvarchar(255),
    OrigemOcorrencia  nvarchar(255),
    COMPL_AND         nvarchar(max),
    DTAND_AND         datetime,                 -- ambiguous: written from a C# string
    DTAGE_AND         datetime,                 -- ambiguous: written from a C# string
    IdCobrancaCobMais int
);

-- tbParametro
-- used by: DAO.Processo.cs GetDadosDiligencia; DAO.SistemasTJEPublicacoesIncidentais.cs GetParametroByDesc
CREATE TABLE tbParametro (
    DescParametro  nvarchar(255),
    ValorParametro nvarchar(255)             -- read as string and via ExecuteScalar<int> (numeric text)
);

-- tbParteContraria  (also: [dbo].[tbParteContraria])
-- used by: DAO.Processo.cs GetListaPartesProcesso; DAO.CadastroProcesso.cs InsereParteContraria, GetParteContrariaByNomeAndDoc
CREATE TABLE tbParteContraria (
    CodParteContraria  int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereParteContraria
    DescParteContraria nvarchar(255),
    OAB                nvarchar(50),
    IdUserCadastra     int,
    DtCadastra         datetime
);

-- tbPartes  (also: tbpartes, TbPartes, [dbo].[tbPartes])
-- used by: DAO.Processo.cs GetPastasByDocParte, GetListaPartesProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.CadastroProcesso.cs InsereParte,
--    GetParteByNomeAndDoc, GetParteByIdParte, GetParteClienteByNome; DAO.WebJur.cs GetProcessosWebJur; DAO.SistemasTJEPublicacoesIncidentais.cs ObterTodosOsProcessos
CREATE TABLE tbPartes (
    IdParte        int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereParte
    NomeParte      nvarchar(255),
    Doc            nvarchar(50),
    TipoDev        nvarchar(50),             -- 'F'/'J'
    DtNasc         datetime,
    Filiacao       nvarchar(255),
    Endereco       nvarchar(255),
    Num_Res        nvarchar(50),
    Compl_Res      nvarchar(255),
    Bairro         nvarchar(255),
    Cidade         nvarchar(255),
    UF             nvarchar(50),
    CEP            nvarchar(50),
    Email          nvarchar(255),
    Fone1          nvarchar(50),
    IdUserCadastra int,
    DtCadastra     datetime,
    StatusRegistro bit,                      -- bool param
    IdExterno      bigint                    -- ambiguous: Parte class not in src
);

-- tbPartesProcessos  (also: tbpartesprocessos, TbPartesProcessos, [dbo].[tbPartesProcessos])
-- used by: DAO.Processo.cs GetPastasByDocParte, GetListaPartesProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.CadastroProcesso.cs
--    InserePartesProcesso, GetParteClienteByNome; DAO.WebJur.cs GetProcessosWebJur; DAO.SistemasTJEPublicacoesIncidentais.cs ObterTodosOsProcessos
CREATE TABLE tbPartesProcessos (
    Id                      int IDENTITY(1,1) PRIMARY KEY, -- ASSUMED name: SCOPE_IDENTITY() in InserePartesProcesso, key column never named
    IdProc                  int,
    IdParte                 int,
    Status                  nvarchar(50),             -- tipo de parte (ToUpper); compared to '1'; ISNUMERIC()
    Cliente                 bit,                      -- bool param; compared to 0/1
    CodParteContraria       int,
    ParteContrariaPrincipal bit,                      -- bool param
    CitacaoValida           nvarchar(255),
    DtCitacaoValida         datetime,
    UserCitacaoValida       nvarchar(255),
    DtCadastra              datetime                  -- ORDER BY only
);

-- tbPesoTipoPrazo  (also: tbpesotipoprazo)
-- used by: DAO.Publicacoes.cs GetPesoTipoPrazo, IdentificaGrupo; DAO.PrazosEAcoes.cs ListaAdvogados; DAO.ResponsaveisETiposPrazo.cs GetPesoTipoPrazoByID
CREATE TABLE tbPesoTipoPrazo (
    Id   int,
    Peso int                       -- Convert.ToInt32 / Query<int>
);

-- TbPrazos  (also: tbPrazos, dbo.TbPrazos)
-- used by: DAO.cs ConcluiPrazo, AtualizaJustificativaPrazoByCodPrazo, VerificarExistenciaPrazoPeloIdExterno; DAO.Processo.cs GetListaPrazosProcesso; DAO.Publicacoes.cs
--    GetQtdPrazosProcessoPublicacao; DAO.PrazosEAcoes.cs ListaAdvogados, VerificarPrazoProcesso, InserePrazo; DAO.DiligenciasECustas.cs GetCodPai; DAO.WebJur.cs GetProcessosWebJur;
--    DAO.ResponsaveisETiposPrazo.cs ObterCodAdvPeloPrazo, InserirPrazo
CREATE TABLE TbPrazos (
    ID                int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InserePrazo / InserirPrazo
    IdProc            int,
    CodTipoPrazo      int,                      -- CONFLICT: int everywhere, but GetProcessosWebJur reads (String)sqldrOs["CodTipoPrazo"]
    DtCompromisso     datetime,
    Hora              datetime,                 -- ambiguous: read via Convert.ToDateTime, written from a C# string
    Descricao         nvarchar(max),
    Status            nvarchar(50),             -- 'P'/'C'
    DataCad           datetime,
    HoraCad           datetime,                 -- ambiguous: Prazos class not in src
    UserCad           nvarchar(255),
    Usuario           nvarchar(255),            -- ambiguous: Prazos class not in src
    UserConclui       nvarchar(255),
    DataConclui       datetime,
    CodPublicacao     int,
    CodAdvogado       int,
    CodGrupoPrincipal int,
    Peso              int,
    Origem            nvarchar(50),
    DtAlerta1         datetime,
    DtAlerta2         datetime,
    DtAlerta3         datetime,
    DtAlerta4         datetime,
    DtAlerta5         datetime,
    TipoAudiencia     nvarchar(255),            -- ambiguous: Prazos class not in src
    IdLocal           int,
    Peremptorio       bit,
    DtJustAdv         datetime,
    Justificativa     nvarchar(max),
    JustAdv           nvarchar(max),
    CodJustificativa  int,
    OrigemAtualizacao nvarchar(50),
    IdExterno         bigint,                   -- long?
    IdItemAC          int,                      -- ISNULL(P.IdItemAC,0) -> ExecuteScalar<int>
    CodigoIntimacao   nvarchar(255)             -- (String) cast
);

-- TbProcessos  (also: tbProcessos, tbprocessos, [dbo].[TbProcessos])
-- used by: DAO.cs GetAlteracoesFases, GetNumeroDaPastaByProcesso, GetCodCorrespondenteByProcesso; DAO.Processo.cs GetProcesso, GetIdProcByCNJ,
--    GetPastasByDocParte, GetListaPartesProcesso; DAO.Publicacoes.cs GetPublicacoesByData, GetPublicacoesPendentes, GetPublicacaoById, getIdentificaCodNucleoAdvP,
--    getIdentificaCodNucleoAdv, getIdentificaTipoNucleo; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID, GetIdProcByPasta; DAO.CadastroProcesso.cs
--    InsereProcesso; DAO.WebJur.cs GetProcessosWebJur, Get_LinkBy_IdIdDiligencia, Get_NRDOCS_ByIdIdDiligencia, GetDiligenciaByID,
--    GetDiligenciaBiOS_PastaWebJur, AtualizarStatusDiligenciaWebJur; DAO.InfoComplementar.cs GetCodEstadoByProcesso; DAO.SistemasTJEPublicacoesIncidentais.cs AtualizarCodMateria,
--    ObterTodosOsProcessos, ObterPastaPeloNumProcesso, ObterTipoNucleoProcessoPelaPasta, ObterClienteProcessoByPasta, GetPublicacoesNaoDistribuidas
CREATE TABLE TbProcessos (
    IDProc              int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InsereProcesso
    Pasta               int,                      -- Convert.ToInt32(rdr["Pasta"]); compared to ints; also bound as string (AddWithValue) in DAO.WebJur.cs
    NumProcesso         nvarchar(255),
    NumProcessoNovo     nvarchar(255),
    NumProcessoCNJ      nvarchar(255),
    ControleCliente     nvarchar(255),
    PosicaoFC           nvarchar(50),             -- compared to 'R'; written from @Polo
    IdCliente           int,
    IdComarca           int,
    IdNucleo            int,
    IdTipoProcesso      int,
    IdMotEstrategico    int,
    IdSistemaTJ         int,
    IdNaturezaJuridica  int,                      -- spelled idnaturezajuridica in InsereProcesso
    IdExterno           bigint,                   -- ambiguous: Processo class not in src; other IdExterno are long?
    CodAdvogado         int,
    CodCorrespondente   smallint,                 -- (short)reader["CodCorrespondente"] in GetPublicacaoById
    CodJurisdicao       int,
    CodTipoSegmento     int,
    CodCitacao          int,                      -- written 1/2
    CodMateria          int,                      -- (int) cast on read; written from C# string params (InsereProcesso, AtualizarCodMateria)
    CodSolicitacao      int,
    CodFilial           int,
    CodEncerramento     int,
    CodFase             int,
    CodGrupoIP          int,
    CodClassificacao    int,
    CodTipoContrato     int,
    CodRating           int,
    CodPenhora          int,
    Status              int,                      -- joined to tbfasescobranca.CodFase; written @Status = 1
    Vara                int,                      -- CONFLICT: read (int?)rdr[8], but InsereProcesso binds a string
    DtAjuizamento       datetime,
    DtCadastro          datetime,
    DtEncerramento      datetime,
    DtAcordo            datetime,
    Ult_Andamento       datetime,
    DtRecupJudicial     datetime,
    DtArquivamento      datetime,
    DtTerceirizacao     datetime,
    DtCitacao           datetime,
    DtFatoGerador       datetime,                 -- selected but never read in C#: type guessed from name
    DtPrevFinal         datetime,                 -- selected but never read in C#: type guessed from name
    VlrCustas           decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrCausa            decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal); written as double
    VlrDepositoJudicial decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrDebito           decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrCheque           decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    DespesaCartorio     decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrHonorarios       decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrAcordo           decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrRecebido         decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrRepassado        decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    VlrProvisionado     decimal(18,2),            -- ambiguous: read with Convert.ToDouble (float or decimal)
    NumParcelas         int,
    NumParcelasPagas    int,
    SituacaoAcordo      nvarchar(255),
    FormaPagto          nvarchar(255),
    Assunto             nvarchar(255),
    Rito                nvarchar(255),
    Placa               nvarchar(255),
    OpiniaoExito        nvarchar(255),
    Estrategico         nvarchar(50),             -- 'Sim'/'Nao'
    ProcEletronico      nvarchar(50),             -- 'Sim'/'Nao'
    StatusRejeicao      nvarchar(255),
    DescRejeicao        nvarchar(255),
    NContrato           nvarchar(255),
    DocRecebidoZR       nvarchar(255),
    SentencaFav         nvarchar(255),
    AcordaoFav          nvarchar(255),
    Penhoras            nvarchar(255),
    PossuiLiminar       nvarchar(255),
    Obs                 nvarchar(max),
    ResumoProcesso      nvarchar(max),
    Honorarios          nvarchar(255),            -- ambiguous: Convert.ToString
    UserCadastro        nvarchar(255),
    UserEncerramento    nvarchar(255),            -- selected but never read in C#: type guessed from name
    JustificaHonorario  nvarchar(255),            -- selected but never read in C#: type guessed from name
    TerceirizacaoAto    nvarchar(255),            -- selected but never read in C#: type guessed from name
    TipoArquivo         nvarchar(255),            -- selected but never read in C#: type guessed from name
    LocalArquivo        nvarchar(255),            -- selected but never read in C#: type guessed from name
    ProcuradorCad       nvarchar(255),            -- selected but never read in C#: type guessed from name
    ProcessoPublicacao  nvarchar(255)             -- selected but never read in C#: type guessed from name
);
GO
-- a new case without a folder number takes its IDProc as its folder (InsereProcesso writes no Pasta; the lookups
-- by folder read Pasta, and DAO.SistemasTJEPublicacoesIncidentais.cs / InserePublicacaoIncidental take the folder number as the IDProc)
CREATE TRIGGER TbProcessos_Pasta ON TbProcessos AFTER INSERT AS
    UPDATE TbProcessos SET Pasta = IDProc WHERE Pasta IS NULL AND IDProc IN (SELECT IDProc FROM inserted);
GO

-- TbProcessosVinculados
-- used by: DAO.SistemasTJEPublicacoesIncidentais.cs ObterTodosOsProcessos
CREATE TABLE TbProcessosVinculados (
    IDProcVinculado int,
    Processo        nvarchar(255)
);

-- TbPublicacaoResponsaveis
-- used by: DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis
CREATE TABLE TbPublicacaoResponsaveis (
    Id                      int,
    IdAdvogado              int,
    IdUserCadastra          int,
    DtUserCadastra          datetime,
    IdUserEdita             int,
    DtUserEdita             datetime,
    IdUserInativa           int,
    DtUserInativa           datetime,
    IdUserReativa           int,
    DtUserReativa           datetime,
    Status                  bit,                      -- Dapper -> bool?
    ReceberNaoIdentificadas bit                       -- Dapper -> bool?
);

-- tbPublicacaoWS  (also: TbPublicacaoWs)
-- used by: DAO.Publicacoes.cs GetPublicacoesByData, GetPublicacoesPendentes, GetPublicacaoById, VerificaClassificacaoPublicacao; DAO.PrazosEAcoes.cs
--    ClassificaPublicacaoByConteudoLIA; DAO.SistemasTJEPublicacoesIncidentais.cs ObterPublicacaoIncidentalPeloCodIntegracao, InserePublicacaoIncidental, GetPublicacoesNaoDistribuidas;
--    DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis, AtualizaIdAdvogadoResponsavelEmLote, AtualizaPublicacaoIdAndamento
CREATE TABLE tbPublicacaoWS (
    ID                    int IDENTITY(1,1) PRIMARY KEY, -- SCOPE_IDENTITY() in InserePublicacaoIncidental
    Data                  datetime,
    IdProc                int,
    Pasta                 int,                      -- ambiguous: only IS NOT NULL / Dapper to a string property
    GrupoPesquisa         nvarchar(255),
    Codigo                nvarchar(255),            -- ambiguous: Publicacoes class not in src
    Nome                  nvarchar(255),
    Processo              nvarchar(255),
    Pagina                nvarchar(50),             -- ambiguous: Publicacoes class not in src
    Diario                nvarchar(255),
    Obs                   nvarchar(max),
    Texto                 nvarchar(max),
    Origem                nvarchar(50),             -- 'EBTech'; LIKE @Origem + '%'
    DtBuscaPublicacaoWs   datetime,                 -- >= DateTime param
    CodPublicacaoWebJur   nvarchar(255),            -- ambiguous: compared to a string param
    StatusPublicacao      int,                      -- enum StatusPublicacaoEum
    CodTipoPublicacao     int,
    ProcessamentoLIA      bit,                      -- ambiguous: only = 1
    IdAndamento           int,
    UserRegistra          nvarchar(255),
    DtRegistra            datetime,
    UserPrazo             nvarchar(255),
    PrazoLancado          bit,                      -- = 0 / = 1
    DtUserPrazo           datetime,
    IdAdvogadoResponsavel int,
    DtDescarte            datetime                  -- IS NULL only
);

-- TbPubResponsaveisClientes
-- used by: DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis
CREATE TABLE TbPubResponsaveisClientes (
    CodAdvogado int,
    IdCliente   int
);

-- TbPubResponsaveisNucleos
-- used by: DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis
CREATE TABLE TbPubResponsaveisNucleos (
    CodAdvogado  int,
    IdTipoNucleo int
);

-- tbRatingProcesso
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE tbRatingProcesso (
    Id          int,
    LetraRating nvarchar(255)
);

-- TbResumosAndamentos
-- used by: DAO.Processo.cs GetListaAndamentosProcesso; DAO.PrazosEAcoes.cs GetResumoAndamentoGeraAndamentoPublicacao, RequerComprovanteByCodTipoAndamento
CREATE TABLE TbResumosAndamentos (
    CodResumo               int,
    Descricao               nvarchar(255),
    RequerComprovante       bit,                      -- (bool) cast
    GeraAndamentoPublicacao bit                       -- = 1
);

-- TbSistemasTJ  (also: tbsistemastj)
-- used by: DAO.WebJur.cs GetProcessosWebJur; DAO.SistemasTJEPublicacoesIncidentais.cs GetListaSistemaTJ, GetSistemaTJByDesc, GetSistemaTJ
CREATE TABLE TbSistemasTJ (
    Id                  int,
    UF                  nvarchar(2),              -- UPPER(TRIM(UF))
    Descricao           nvarchar(255),
    Status              bit,                      -- ambiguous: only = 1
    EnviarSomenteRecibo bit                       -- ambiguous: only = 1
);

-- TbSolicitacaoContrato  (also: TBSOLICITACAOCONTRATO)
-- used by: Repository.cs RecuperarStatusSolicitacaoContrato, CadastrarSolicitacaoContratos, GetUltimaSolicitacaoContratos,
--    UpdateInstrumentoJuridicoByIdSolicitacao, InsertInstrumentoJuridico, UpdateInstrumentoJuridicoByNContrato, InsertInstrumentoJuridicoByNContrato,
--    GetIdSolicitacaoByNumContrato, GetIdSolicitacaoByIdSolicitacao, RegistrarContrato
CREATE TABLE TbSolicitacaoContrato (
    ID_Solicitacao        int IDENTITY(1,1) PRIMARY KEY, -- OUTPUT INSERTED.ID_Solicitacao in CadastrarSolicitacaoContratos / UpdateInstrumentoJuridicoByIdSolicitacao
    ID_StatusSolicitacao  int,
    ID_OrigemSolicitacao  int,
    ID_EstruturaOrgan     int,
    ID_UnidDemandante     int,
    ID_TipoSolicitacao    int,
    Descricao             nvarchar(max),
    TipoPessoa            nvarchar(50),
    CpfCnpjContratado     nvarchar(50),
    Contratado            nvarchar(255),
    TipoPrazo             nvarchar(50),
    Prazo                 int,
    Valor                 decimal(18,2),            -- ambiguous: bound as double (AddWithValue) -> float or decimal
    FormularioProposta    nvarchar(255),
    FormResposta          nvarchar(255),
    NumContratoSAP        bigint,                   -- long; also compared to string params
    Dt_Cadastro           datetime,                 -- GETDATE()
    User_Cadastro         int,
    LinkInstrumento       nvarchar(max),
    ManifestacaoFavoravel nvarchar(255),            -- ambiguous: Dapper -> string (could be bit)
    NumContratoJuridico   nvarchar(255)             -- ambiguous: Dapper -> string
);

-- TbStatusSolicitacao
-- used by: Repository.cs RecuperarStatusSolicitacaoContrato
CREATE TABLE TbStatusSolicitacao (
    Id        int,
    Descricao nvarchar(255)
);

-- TbTipo_solicitacao
-- used by: Repository.cs GetTipoSolicitacaoByDesc
CREATE TABLE TbTipo_solicitacao (
    Id        int,
    Descricao nvarchar(255),
    Status    bit                       -- ambiguous: only = 1
);

-- tbTipoCitacao
-- used by: DAO.Processo.cs GetProcesso; DAO.ResponsaveisETiposPrazo.cs GetIdCitacaoByCitacao
CREATE TABLE tbTipoCitacao (
    CodCitacao  int,
    DescCitacao nvarchar(255)
);

-- tbtipocontrato
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE tbtipocontrato (
    Id        int,
    Descricao nvarchar(255)
);

-- tbTipoDoctoDiligencia
-- used by: DAO.DiligenciasECustas.cs GetAllSelecionadasByIdDiligencia
CREATE TABLE tbTipoDoctoDiligencia (
    ID           int,
    Descricao    nvarchar(255),
    Reincidencia bit                       -- (bool) cast
);

-- tbTipoJustificativa
-- used by: DAO.cs GetDadosGeracaoAutomatica
CREATE TABLE tbTipoJustificativa (
    IdTipoJustificativa int,
    GeracaoAutomatica   bit                       -- ambiguous: only = 1
);

-- tbTipoNucleo  (also: tbtiponucleo)
-- used by: DAO.Processo.cs GetProcesso; DAO.Publicacoes.cs GetPublicacaoById, getIdentificaCodNucleoAdvP, getIdentificaCodNucleoAdv, getIdentificaTipoNucleo; DAO.DiligenciasECustas.cs
--    GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.WebJur.cs GetProcessosWebJur; DAO.SistemasTJEPublicacoesIncidentais.cs ObterPastaPeloNumProcesso; DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis
CREATE TABLE tbTipoNucleo (
    Id                   int,
    DescNucleo           nvarchar(255),
    Tipo                 nvarchar(50),             -- (string) cast; compared to 'P' in C#
    TipoRetornoProtocolo int                       -- Convert.ToInt32
);

-- tbTipoPenhora
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE tbTipoPenhora (
    CodPenhora  int,
    DescPenhora nvarchar(255)
);

-- TbTipoPrazo  (also: tbTipoPrazo)
-- used by: DAO.Processo.cs GetListaPrazosProcesso; DAO.Publicacoes.cs GetPesoTipoPrazo
CREATE TABLE TbTipoPrazo (
    CodTipoPrazo  int,
    DescTipoPrazo nvarchar(255),
    CodPeso       int
);

-- tbTipoPrazoGrupo
-- used by: DAO.Publicacoes.cs IdentificaGrupo, getIdentificaCodNucleoAdv, ObterGrupoPrazo, ObterGrupoPrazoSemNucleo
CREATE TABLE tbTipoPrazoGrupo (
    Id         int,
    CodGrupo   int,
    CodPrazo   int,
    CodCliente int,
    IdNucleo   int
);

-- tbTipoPrazoGrupoInativos
-- used by: DAO.Publicacoes.cs ObterGrupoPrazo, ObterGrupoPrazoSemNucleo
CREATE TABLE tbTipoPrazoGrupoInativos (
    CodGrupo   int,
    CodPrazo   int,
    CodCliente int,
    IdNucleo   int
);

-- tbTipoPrazoNucleos
-- used by: DAO.ResponsaveisETiposPrazo.cs GetAllPermissaoPrazoProcesso
CREATE TABLE tbTipoPrazoNucleos (
    IdTipoPrazo int,
    IdNucleo    int
);

-- tbTipoPrazoNucleosVinculados
-- used by: DAO.ResponsaveisETiposPrazo.cs GetIdNucleoByCodAcao
CREATE TABLE tbTipoPrazoNucleosVinculados (
    IdTipoPrazo int,
    IdNucleo    int                       -- Query<int>
);

-- tbTipoProcesso
-- used by: DAO.Processo.cs GetProcesso; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID
CREATE TABLE tbTipoProcesso (
    IdTipoProcesso int,
    TipoProcesso   nvarchar(255)
);

-- TbTipoPublicacao
-- used by: DAO.Publicacoes.cs GetTipoPublicacaoByDescricao
CREATE TABLE TbTipoPublicacao (
    CodTipoPublicacao  int,
    DescTipoPublicacao nvarchar(255),
    Status             bit,                      -- (Boolean) cast
    LancarPrazoLIA     bit                       -- (Boolean) cast
);

-- tbTipoPublicacaoAcoes
-- used by: DAO.PrazosEAcoes.cs GetByCodTipoPublicacao
CREATE TABLE tbTipoPublicacaoAcoes (
    ID                int,
    CodAcao           int,
    CodTipoPublicacao int
);

-- TbTipoSegmento
-- used by: DAO.Processo.cs GetProcesso
CREATE TABLE TbTipoSegmento (
    Id           int,
    TipoSegmento nvarchar(255)
);

-- TbTiposPeticao
-- used by: DAO.WebJur.cs GetProcessosWebJur
CREATE TABLE TbTiposPeticao (
    Id        int,
    Descricao nvarchar(255)
);

-- TbTiposPrazosCliente
-- used by: DAO.SistemasTJEPublicacoesIncidentais.cs GetAllByCodClienteAndPosicaoEscritorio
CREATE TABLE TbTiposPrazosCliente (
    Id                int,
    CodCliente        int,
    CodTipoPrazo      int,
    PosicaoEscritorio nvarchar(50),             -- 1-char polo
    IdUserCadastra    int,
    DtCadastra        datetime,
    IdUserEdita       int,
    DtEdita           datetime
);

-- TbUnidadesDemandantes  (also: tbUnidadesDemandantes)
-- used by: Repository.cs GetUnidadeDemandanteByDescOrCodSAP, GetUnidadeDemandanteByCodSAP, CadastrarUnidadeDemandante,
--    GetUnidadeDemandanteByIdUnidadeDemandante, UpdateUnidadeDemandante, GetUltimaUnidadeDemandante
CREATE TABLE TbUnidadesDemandantes (
    Id                      int IDENTITY(1,1) PRIMARY KEY, -- OUTPUT INSERTED.ID in CadastrarUnidadeDemandante
    Descricao               nvarchar(255),
    SiglaCompleta           nvarchar(255),
    EstruturaOrganizacional nvarchar(255),            -- written as an int id ({0}), read with (string) cast
    IdUsuario               int,
    CodSapUnidadeDemandante int,                      -- TRY_CAST(@x AS int); also compared to a string param
    Status                  bit                       -- written 1
);

-- tbUsuarios  (also: TbUsuarios)
-- used by: DAO.cs GetCodUsuarioByLogin; DAO.DiligenciasECustas.cs GetNovaDiligenciaByID, GetDiligenciaEditadaByID; DAO.ResponsaveisETiposPrazo.cs ObterTodosResponsaveis; Repository.cs
--    GetUserMigracao
CREATE TABLE tbUsuarios (
    IdUsuario    int,
    Login        nvarchar(255),
    NomeCompleto nvarchar(255),
    PasswordHash varbinary(max),                    -- HMACSHA512 of the password (Criptografia.VerifyPasswordHash)
    PasswordSalt varbinary(max)
);

-- tbValorCorresp
-- used by: DAO.cs GetCodCorrespondenteByProcesso
CREATE TABLE tbValorCorresp (
    CodCorresp       int,
    CodCorrespPadrao int,
    CodDespesa       int
);

-- TbValorDiligCliente
-- used by: DAO.WebJur.cs GetValorCobradoByIdDespesaAndIdCliente
CREATE TABLE TbValorDiligCliente (
    IdDespesa    int,
    CodCliente   int,
    ValorCobrado decimal(18,2)             -- (decimal) cast
);
