using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Device link and driver state. Members marked BsonIgnore are computed or filled at runtime
    /// and are never written to the database.
    /// </summary>
    public class DeviceComm
    {
        /// <summary>
        /// GPRS = 0x00,
        /// WIFI = 0x01
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumNetwork? Network { get; set; }
        /// <summary>
        /// Nome da rede que está operando.
        /// </summary>
        [BsonIgnore]
        public string NetworkName
        {
            get
            {
                // A missing network type yields an empty string, not null, so callers can show the
                // name directly.
                if (Network==null)
                {
                    return "";
                }
                else
                {
                    // Any enum value other than GPRS or WIFI leaves the switch unmatched and falls
                    // through to the empty string below.
                    switch (Network)
                    {
                        case EnumNetwork.GPRS:
                            return "GPRS";
                        case EnumNetwork.WIFI:
                            return "WIFI";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Intensidade do sinal recebido.
        /// </summary>
        [BsonIgnoreIfNull]
        public short? NetworkStrength { get; set; }
        /// <summary>
        /// Verificar se existe alguma antena conectada ao dispositivo M2
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? ConnectedAntenna { get; set; }
        /// <summary>
        /// TcomStatus - Sinais indicadores de semaforos: 
        /// InitResp (GuarraPower) ou RecForward (M2)
        /// </summary>
        [BsonIgnoreIfNull]
        public int? TComStatus { get; set; }
        /// <summary>
        /// Status do GPS
        /// </summary>
        [BsonIgnoreIfNull]
        public string GpsType { get; set; }
        /// <summary>
        /// RS232 - Sinais indicadores de semaforos: 
        /// OK (GuarraPower) ou OpStatus (M2)
        /// </summary>
        [BsonIgnoreIfNull]
        public string FailRs232 { get; set; }
        /// <summary>
        /// Identifica a forma de conexao quando informado wifi
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Rssi { get; set; }
        /// <summary>
        /// Contém uma descrição dos dados que devem ser enviados na mensagem definida em 0x7A05.
        /// </summary>
        [BsonIgnoreIfNull]
        public string CmdSent { get; set; }
        /// <summary>
        /// A localização baseada em células indica a aproximação da localização atual do dispositivo no formato de texto JSON e é separada dos dados de localização do GPS. Normalmente usado quando o acesso ao GPS não está mais disponível ou precisa ser desligado.
        /// </summary>
        [BsonIgnoreIfNull]
        public string LBS1 { get; set; }
        /// <summary>
        /// Localização baseada em celulares 2
        /// </summary>
        [BsonIgnoreIfNull]
        public string LBS2 { get; set; }
        /// <summary>
        /// Localização baseada em celulares 3
        /// </summary>
        [BsonIgnoreIfNull]
        public string LBS3 { get; set; }
        /// <summary>
        /// Localização baseada em celulares 4
        /// </summary>
        [BsonIgnoreIfNull]
        public string LBS4 { get; set; }
        /// <summary>
        /// Localização baseada em celulares 5
        /// </summary>
        [BsonIgnoreIfNull]
        public string LBS5 { get; set; }
        /// <summary>
        /// SnSt	Sinal do GPS e status 	Sinal de Satélite: sinal de RF do GPS da unidade em unidades arbitrárias de decibel-milliwatt (variáveis de resolução / escala de sinais) > 28 é ótimo e <25 é ruim.
        /// SS
        /// Status do sinal: 
        /// 0 - sem fixo = sinais marginais devido a ser baixo ou obstruído
        /// 1 - GPS UTC + Relógio interno = mantém a hora global usando seu chip GPS e o tempo decorrido após a perda do GPS
        /// 2 - Localização do GPS fixa = sinais fortes de pelo menos 5 satélites
        /// </summary>
        [BsonIgnoreIfNull]
        public string SnrSat { get; set; }
        /// <summary>
        /// Alarme de recebimento do arquivo
        /// StatDevState	Status do dispositivo 	
        /// O dispositivo está atualmente criando um pacote de atualização. Isso aparece entre pacotes de arquivos após o término do pacote e antes do próximo pacote chegar
        /// </summary>		
        [BsonIgnoreIfNull]
        public string StateAckGen { get; set; }
        /// <summary>
        /// Sons de alerta
        /// </summary>
        [BsonIgnoreIfNull]
        public string Tone { get; set; }
        /// <summary>
        /// Matrícula do motorista
        /// </summary>
        [BsonIgnoreIfNull]
        public string IButton { get; set; }
        /// <summary>
        /// The driver id is held only in memory and is not persisted. IButton is the stored driver
        /// value.
        /// </summary>
        [BsonIgnore]
        public string DriverId { get; set; }
        /// <summary>
        /// Tipos de jornada do motorista
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumDriverJourneyType? JourneyType { get; set; }
        /// <summary>
        /// Nível/Escalão de acesso rios e zonas fluviais
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Level { get; set; }
        /// <summary>
        /// Faz parte da versão FWD do protocolo do M2
        /// Esta é uma bandeira de bits que indica o motivo pelo qual o dispositivo está transmitindo originalmente este pacote AVL. 
        /// Esse campo está disponível apenas no protocolo BCV6 e posterior e substitui o id do tipo de alarme (7AC31F).
        /// </summary>
        [BsonIgnoreIfNull]
        public long? TransmissionReason { get; set; }
        /// <summary>
        /// Descrição do que foi o evento baseado no campo TransmissionReason
        /// </summary>
        [BsonIgnore]
        public string TransmissionReasonDescription { get; set; }
        /// <summary>
        /// Lista de alertas/eventos
        /// </summary>
        [BsonIgnoreIfNull]
        public List<EnumBelbeVikEvent> Events { get; set; }
        /// <summary>
        /// Lista de Alertas em texto para sair no email e sms
        /// </summary>
        [BsonIgnore]
        public string EventsList
        {
            get
            {
                // A null or empty event list gives null rather than an empty string. Message
                // builders can test for null to skip the alert section.
                if (Events == null || Events.Count == 0)
                {
                    return null;
                }
                else
                {
                    List<string> list = new List<string>();

                    foreach (var item in Events)
                    {
                        // Enum.GetName returns null for a number with no named member, and
                        // string.Join writes that as an empty entry between separators.
                        list.Add(Enum.GetName(typeof(EnumBelbeVikEvent), item));
                    }

                    // For example, events [A, B] become "A, B".
                    return string.Join(", ", list);
                }
            }
        }

        /// <summary>
        /// Status da bateria da tablet 
        /// </summary>
        [BsonIgnoreIfNull]
        public string MobileBatteryState { get; set; }

        /// <summary>
        /// Booleana indicando Desconexão da Bateria
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsBatteryDisconnected { get; set; }

        /// <summary>
        /// Booleana indicando se a viatura está em ociosidade
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsIdling { get; set; }

        /// <summary>
        /// Tempo (em minutos ) que o caminhão está em ociosidade (até chegar 99, que é 99 + )
        /// INFORMAÇÃO APENAS ANTERIOR AO V5R5
        /// </summary>
        [BsonIgnoreIfNull]
        public int? IdlingTime { get; set; }
    }
}
