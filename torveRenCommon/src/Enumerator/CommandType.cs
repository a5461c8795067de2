using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// The way a command is delivered to the device. UDP is the default.
    /// </summary>
    public enum CommandRoute
    {
        /// <summary>
        /// Comando encaminhado via protoloco UDP (Padrão)
        /// </summary>
        UDP = 0,

        /// <summary>
        /// Comando encaminhado via protoloco TCP
        /// </summary>
        TCP = 1,

        /// <summary>
        /// Comando encaminhado via API comum
        /// </summary>
        API = 2,

        /// <summary>
        /// Comando encaminhado via Comerc
        /// </summary>
        SMS = 3,

        /// <summary>
        /// Comando encaminhado via MQTT
        /// </summary>
        MQTT = 4,

        /// <summary>
        /// Comando encaminhado via API Jimi
        /// </summary>
        JIMI = 5,
    }

    /// <summary>
    /// Lifecycle states of a command. The numeric values are fixed.
    /// </summary>
    public enum CommandStatus
    {
        /// <summary>
        /// Comando criado
        /// </summary>
        CREATED = 0,

        /// <summary>
        /// Comando enviado
        /// </summary>
        SENT = 1,

        /// <summary>
        /// Comando executado
        /// </summary>
        EXECUTED = 2,

        /// <summary>
        /// Comando falhado
        /// </summary>
        FAILED = 3,

        /// <summary>
        /// Comando cancelado
        /// </summary>
        CANCELED = 4,

        /// <summary>
        /// Comando expirado
        /// </summary>
        EXPIRED = 5,

        /// <summary>
        /// Comando reenviado
        /// </summary>
        RETRY = 6,
    }

    /// <summary>
    /// Command kinds with explicit values. They can be stored and sent, so values must not change.
    /// The range jumps from 38 to 49.
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// Vazio ou padrão
        /// </summary>
        [Description("-")] 
        NONE = 0,

        /// <summary>
        /// Requisita o próximo posicionamento
        /// </summary> 
        [Description("")]
        REQUEST_POSITION = 1,

        /// <summary>
        /// Requisita o status do rastreador
        /// </summary>
        [Description("Requisição Status")]
        REQUEST_STATUS = 2,

        /// <summary>
        /// Requisita código ICCID
        /// </summary> 
        [Description("Requisição ICCID")]
        REQUEST_ICCID = 3,


        /// <summary>
        /// Configuração de Fábrica
        /// </summary>
        [Description("Restauração de fábrica")]
        FACTORY_RESET = 4,


        /// <summary>
        /// Reboot  
        /// </summary>
        [Description("Reboot")] 
        REBOOT = 5,


        /// <summary>
        /// Define a velocidade máxima do rastreador 
        /// </summary> 
        [Description("Velocidade máxima")]
        MAX_SPEED = 6,


        /// <summary>
        /// Define o tempo de posição autônoma na ignição ligada (segundos) 
        /// </summary> 
        [Description("Intervalo posicionamento ligado")]
        IG_ON_REPORT_INTERVAL = 7,


        /// <summary>
        /// Define o tempo de posição autônoma na ignição desligada (segundos)
        /// </summary> 
        [Description("Intervalo posicionamento desligado")]
        IG_OFF_REPORT_INTERVAL = 8,


        /// <summary>
        /// Habilita o bloqueio via software 
        /// </summary> 
        [Description("Ativar bloqueio")]
        BLOCK = 9,


        /// <summary>
        /// Desabilita o bloqueio via software 
        /// </summary>
        [Description("Desativar bloqueio")]
        UNBLOCK = 10,


        /// <summary>
        /// Ativa a Buzina do rastreador 
        /// </summary>
        [Description("Ativar sirene")]
        BUZZER_ON = 11,


        /// <summary>
        /// Desativa a Buzina do rastreador
        /// </summary> 
        [Description("Desativar sirene")]
        BUZZER_OFF = 12,


        /// <summary>
        /// Define o Odômentro
        /// </summary>
        [Description("Odometro")]
        SET_ODOMETER = 13,


        /// <summary>
        /// Envia mensagem para porta de serial de 18 pinos
        /// </summary> 
        [Description("Enviar para RS232")]
        SEND_TO_RS232 = 14,


        /// <summary>
        /// Habilita a ignição independente da vigência
        /// </summary> 
        [Description("Ativar manutenção")]
        MAINTENANCE_MODE_ON = 15,


        /// <summary>
        /// Desabilita o bloqueio forçado independente da vigência
        /// </summary> 
        [Description("Desativar manutenção")]
        MAINTENANCE_MODE_OFF = 16,


        /// <summary>
        /// Define tolerância da velocidade máxima do rastreador 
        /// </summary> 
        [Description("Tolerância velocidade máxima")]
        SET_DEBOUNCE_TOLERANCE = 17,


        /// <summary>
        /// Requisita versão de firmware. 
        /// </summary> 
        [Description("Requisição Versão")]
        REQUEST_VERSION = 18,


        /// <summary>
        /// Requisita IMSI da operadora.  
        /// </summary> 
        [Description("Requisição IMSI")]
        REQUEST_IMSI = 19,


        /// <summary>
        /// Velocidade máxima durante a chuva 
        /// </summary> 
        [Description("Velocidade máxima na chuva")]
        MAX_SPEED_RAINY = 20, 


        /// <summary>
        /// Sensibilidade do acelerometro 
        /// </summary> 
        [Description("Sensibilidade do acelerômetro")]
        SET_ACCELEROMETER_FACTOR = 21,


        /// <summary>
        /// Velocidade mínima para alerta de neutro
        /// </summary>
        [Description("Velocidade mínima neutro")]
        MIN_SPEED_ON_NEUTRAL = 22,


        /// <summary>
        /// Requisita informações como: Versão e IMSI
        /// </summary> 
        [Description("Setup")]
        REQUEST_SETUP = 23, 


        /// <summary>
        /// Alterar o horimetro
        /// </summary> 
        [Description("Horímetro")]
        SET_HOURMETER = 24,


        /// <summary>
        /// Its Description is the display name.
        /// </summary>
        [Description("Redirecionamento")]
        REDIRECT = 25,


        /// <summary>
        /// Envia biblioteca de motoristas
        /// </summary> 
        [Description("Enviar biblioteca de motoristas")]
        SEND_LIBRARY = 26,


        /// <summary>
        /// Envia configuração de MAXIO 
        /// </summary> 
        [Description("Enviar configuração MAXIO")]
        SEND_MAXIO_CONFIG = 27,


        /// <summary>
        /// Habilita botão de emergencia
        /// </summary>
        [Description("Emergência habilitada")]
        EMERGENCY_ON = 28,


        /// <summary>
        /// Desabilita botão de emergencia
        /// </summary>
        [Description("Emergência desabilitada")]
        EMERGENCY_OFF = 29,


        /// <summary>
        /// Adiciona o driverId
        /// </summary> 
        [Description("Adicionar driverId")]
        ADD_DRIVERID = 30,


        /// <summary>
        /// Remove o driverId
        /// </summary> 
        [Description("Remover driverId")]
        REMOVE_DRIVERID = 31,


        /// <summary>
        /// Remove todos os driverId
        /// </summary> 
        [Description("Remover todos driversId")]
        REMOVE_ALL_DRIVERIDS = 32, 


        /// <summary>
        /// Envia as configurações de porta serial
        /// </summary> 
        [Description("Enviar configuração serial")]
        SEND_SERIAL_CONFIGURATION = 33,


        /// <summary>
        /// Desativa o RFID 
        /// </summary>
        [Description("Desativar RFID")]
        TURN_OFF_RFID = 34,


        /// <summary>
        /// Máscara da CAN 
        /// </summary>
        [Description("Mascara CAN")]
        SET_CAN_MASK = 35,


        /// <summary>
        /// Define o RPM máximo 
        /// </summary> 
        [Description("Rpm máximo")]
        SET_RPM_MAX = 36,


        /// <summary>
        /// Define a vel. máx. quando o veículo está dentro de uma GeoZone 
        /// </summary> 
        [Description("Velocidade máxima dentro da geozone")]
        MAX_SPEED_INSIDE_GEOZONE = 37,


        /// <summary>
        /// Define a velocidade máxima do veículo quando o veículo está dentro de uma geozone debaixo de chuva 
        /// </summary> 
        [Description("Velocidade máxima dentro da geozone na chuva")]
        MAX_SPEED_RAINY_INSIDE_GEOZONE = 38, 


        /// <summary>
        /// Configuração do identificador
        /// </summary>
        [Description("Configuração do identificador")]
        SET_DRIVERID_MODE = 49,


        /// <summary>
        /// Ação embarcada
        /// </summary> 
        [Description("Ação embarcada")]
        SET_EMBEDDED_ACTION = 50,


        /// <summary>
        /// Período de utilzação 
        /// </summary> 
        [Description("Período de utilzação")]
        SET_PERIOD = 51,


        /// <summary>
        /// Teste de identificador via tag 
        /// </summary> 
        [Description("Teste identificador")]
        TEST_IDENTIFIER_REQUEST_FW = 52,


        /// <summary>
        /// Inicia o teste do identificador via tag 
        /// </summary> 
        [Description("Teste identificador")]
        TEST_IDENTIFIER_START = 53,


        /// <summary>
        /// Velocidade por via
        /// </summary> 
        [Description("Velocidade por via")]
        SPEED_BY_ROAD = 54,


        /// <summary>
        /// Política de frota  
        /// </summary> 
        [Description("Política de frota")]
        SET_FLEET_POLICY = 55,


        /// <summary>
        /// Adiciona um driver via SMS 
        /// </summary> 
        [Description("Adicionar driverId por SMS")]
        ADD_DRIVERID_SMS = 56,


        /// <summary>
        /// Busca todos os drivers
        /// </summary> 
        [Description("Buscar drivers")]
        GET_DRIVERS = 57,


        /// <summary>
        /// Habilita o RFID 
        /// </summary>
        [Description("Ativar RFID")]
        IDENTIFICATION_ON = 58,


        /// <summary>
        /// Desativa o RFID 
        /// </summary>
        [Description("Desativar RFID")]
        IDENTIFICATION_OFF = 59,


        /// <summary>
        /// Envia as configurações de sensor
        /// </summary> 
        [Description("Envia as configurações de sensor")]
        SEND_SENSOR = 60,


        /// <summary>
        /// Realiza o upload de gravações antigas
        /// </summary> 
        [Description("Realiza o upload de gravações antigas")]
        UPLOAD_HISTORICAL_VIDEO = 61,


        /// <summary>
        /// Realiza o upload de arquivos de alarmes
        /// </summary> 
        [Description("Realiza o upload de arquivos de alarmes")]
        UPLOAD_ALARM = 62,


        /// <summary>
        /// Envia um comando genérico
        /// </summary> 
        [Description("Envia um comando genérico")]
        GENERIC_COMMAND = 63,


        /// <summary>
        /// Requistar arquivo
        /// </summary> 
        [Description("Requistar arquivo")]
        REQUEST_FILE_LIST = 64,


        /// <summary>
        /// Envia configurações de sensibilidade da câmera
        /// </summary> 
        [Description("Envia configurações de sensibilidade da câmera")]
        SET_CAMERA_SENSITIVITY = 65,

        
        /// <summary>
        /// Requisição de configurações de sensibilidade da câmera
        /// </summary> 
        [Description("Requisição de configurações de sensibilidade da câmera")]
        REQUEST_CAMERA_SENSITIVITY = 66,
        
        
        /// <summary>
        /// Comando de ignição virtual
        /// </summary>  
        [Description("Comando de ignição virtual")]
        SET_VIRTUAL_IGNITION = 67,

        
        /// <summary>
        /// Envia comandos para desabilitar/limpar o caninformation
        /// </summary>
        [Description("Envia comandos para desabilitar/limpar o caninformation")]
        SET_CAN_OFF = 68,

        
        /// <summary>
        /// Restrição de motorista
        /// </summary>  
        [Description("Restrição de motorista")]
        SET_ANTITHEFT = 69,

        
        /// <summary>
        /// Configuração Wifi
        /// </summary>
        [Description("Configuração Wifi")]
        SET_WIFI = 70
    } 
}
