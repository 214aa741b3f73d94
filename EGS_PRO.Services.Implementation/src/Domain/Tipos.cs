namespace EGS_PRO.Domain
{
    // Cada par de nomes é o mesmo bit: ConnectionService usa um nome, FileServices o outro.

    public enum TipoExibicao
    {
        ADC = 0,
        Grafico = 0,
        Emsg = 1,
        Digital = 1
    }

    public enum TipoAtuacao
    {
        /// <summary>
        /// Enum.Parse on the EGS2 mode byte accepts any number, so a byte above 1 gives an
        /// undefined member.
        /// </summary>
        Hidraulico = 0,
        RotacaoEmbreagem = 0,
        Eletro = 1,
        Velocidade = 1
    }

    public enum TipoCambio
    {
        Manual = 0,
        RodaInferior = 0,
        Automatico = 1,
        RodaSuperior = 1
    }

    public enum TipoSensor
    {
        Real = 0,
        Interruptor = 0,
        ABS = 1,
        Potencia = 1
    }
}
