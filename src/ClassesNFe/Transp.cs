using System.Collections.Generic;
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    /// <summary>
    /// Optional groups such as retTransp and veicTransp stay null unless assigned.
    /// </summary>
    public class Transp
    {
        //1-1 Modalidade do frete
        //0 - Por conta do emitente;
        //1 - Por conta do destinatario/remetente;
        //2 - Por conta de terceiros;
        //9 - Sem frete. (V2.0)
        public enumModalidadeFrete modFrete;

        //1-1 Grupo Transportador
        public Transporta Transporta;

        //0-1 Grupo Retenção ICMS Transporte
        public retTransp retTransp;


        //0-1 Grupo Veículo Transporte
        public veicTransp veicTransp;

        //0-n Grupo Volumes
        public List<Vol> Vol;

        //0-n Grupo Reboque
        public List<Reboque> Reboque;

        //0-n Identificação do Vagão
        public string vagao;

        //0-n Identificação da Balsa
        public string balsa;

        /// <summary>
        /// Vol and Reboque start as empty lists, never null, so callers can add and iterate
        /// directly.
        /// </summary>
        public Transp()
        {
            Vol = new List<Vol>();
            Reboque = new List<Reboque>();
        }
    }
}
