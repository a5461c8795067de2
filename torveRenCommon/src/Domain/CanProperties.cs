using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class CanProperties
    {
        /// <summary>
        /// Parando o Carro
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? STOPWarning { get; set; }
        /// <summary>
        /// Baixa pressão do óleo
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? OilPressureWarning { get; set; }
        /// <summary>
        /// Refrigeração do motor falhou
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? CoolandFluidWarning { get; set; }
        /// <summary>
        /// Falha do Sistema de Freio
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? BrakeSystemWarning { get; set; }
        /// <summary>
        /// Voltagem da bateria
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? BatteryVoltageWarning { get; set; }
        /// <summary>
        /// Falha do airbag
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? AirBagWarning { get; set; }
        /// <summary>
        /// Verificar o carro
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? CheckEngineWarning { get; set; }
        /// <summary>
        /// Falha do farol
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? HeadLampMalfunctinoWarning { get; set; }
        /// <summary>
        /// Pressão anormal dos pneus
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? TirePressureWarning { get; set; }
        /// <summary>
        /// Pastilhas de freio desgastadas
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? LowBrakePad { get; set; }
        /// <summary>
        /// Existe anormalidade em algum sistema
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? MasterWarning { get; set; }
        /// <summary>
        /// Sistema ABS está defeituoso
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? ABSWarning { get; set; }
        /// <summary>
        /// Combustível está quase no fim
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? LowFuelLevelWarning { get; set; }
        /// <summary>
        /// Falha do sistema ESP (Eletronic Stabilyty Program)
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? ESPWarning { get; set; }
        /// <summary>
        /// Falha do pré-aquecimento de óleo
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? GlowPlugIndicator { get; set; }
        /// <summary>
        /// Falha do Filtro de Particula de Diesel
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? DPFWarning { get; set; }
        /// <summary>
        /// Reinicie o Motor para corrigir falha no sistema de injeção
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? EPCWarning { get; set; }
        /// <summary>
        /// Cinto de Segurança do Motorista Não Conectado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? DriverSeatBeltWarning { get; set; }
        /// <summary>
        /// Cinto de Segurança do Passageiro Não Conectado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? PassengerSeatBeltWarning { get; set; }
        /// <summary>
        /// Luz de Estacionamento 
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? ParkingLightIndicator { get; set; }
        /// <summary>
        /// Luz do farol 
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? HeadLightIndicator { get; set; }
        /// <summary>
        /// Farol alto ligado 
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? HighBeamLightIndicator { get; set; }
        /// <summary>
        /// Chave de ignição posição ON
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? KeyInserted { get; set; }
        /// <summary>
        /// Freio de mão acionado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? HandBrake { get; set; }
        /// <summary>
        /// Freio de pé acionado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? FootBrake { get; set; }
        /// <summary>
        /// Status de funcionamento do veículo
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? EngineWorking { get; set; }
        /// <summary>
        /// Ignição ligada aguardando o momento de acionar para pôr o carro a caminho
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? ReadyToDrive { get; set; }
        /// <summary>
        /// Controle de cruzeiro ativado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? CruiseControl { get; set; }
        /// <summary>
        /// Retardador Automático
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? RetarderAuto { get; set; }
        /// <summary>
        /// Retardador Manual (Pressionado)
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? RetarderManual { get; set; }
        /// <summary>
        /// Ar condicionado ligado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? AirConditioning { get; set; }
        /// <summary>
        /// Pedal da embreagem liberado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? ClutchPedalSwitch { get; set; }
        /// <summary>
        /// PTO está ativado
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? PTOstate { get; set; }
        /// <summary>
        /// Porcentagem de aceleração
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? PedalPosition { get; set; }
        /// <summary>
        /// Tanque Principal (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? FuelLevel1 { get; set; }
        /// <summary>
        /// Temperatura do líquido de arrefecimento do motor 
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? EngineTemperature { get; set; }
        /// <summary>
        /// Tanque Auxiliar (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? FuelLevel2 { get; set; }
        /// <summary>
        /// Carga do Motor
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? EngineLoad { get; set; }
        /// <summary>
        /// Nível de AdBlue (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? AdblueLevel { get; set; }
        /// <summary>
        /// Nível Washer Fluid (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? WasherFluidLevel { get; set; }
        /// <summary>
        /// Modo Torque Usada (bit 1-6)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? RetarderTorqueMode { get; set; }
        /// <summary>
        /// Torque em Porcentagem
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? RetarderPercentTorque { get; set; }
        /// <summary>
        /// Status de Seleção do Retardador. As opções disponíveis para esse campo são as seguintes:  •	"Desativar" para a configuração não selecionada e "Pressionado pelo operador" para manual. Como apenas um modo é permitido, esse campo também está disponível junto com "Retardador Automático" e "Retardador Manual" para compatibilidade de versão do sistema. "Desativado" e os outros dois campos devem retornar o mesmo valor. •	"Desativar" para a configuração desabilitada e "Acionado pelo operador" para automático.
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? RetarderSelection { get; set; }
        /// <summary>
        /// Porcentagem de Torque Demandado
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? EnginePercentTorque { get; set; }
        /// <summary>
        /// Estado da PTO
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? PTOState { get; set; }
        /// <summary>
        /// Marcha atual
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? CurrentGear { get; set; }
        /// <summary>
        /// Modo do Limpador : 0 a 2 x Auto, 3 x Manual Baixo ,4 x Manual Alto, 5 x Intermitente e 6 off.
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? FrontWiperMode { get; set; }
        /// <summary>
        /// Carga Motor
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? IntakePressure { get; set; }
        /// <summary>
        /// Pressão do Óleo
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? OilPressure { get; set; }
        /// <summary>
        /// Pressão Atmosférica
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? BarometricPressure { get; set; }
        /// <summary>
        /// Capacidade da bateria
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? BatteryCharge { get; set; }
        /// <summary>
        /// Transmissão life restante (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TransmissionOilLife { get; set; }
        /// <summary>
        /// DPF2 Fuligem
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? DPF2SootLoad { get; set; }
        /// <summary>
        /// DPF1 Fuligem (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? DPF1SootLoad { get; set; }
        /// <summary>
        /// DPF2 Ash (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? DPF2AshLoad { get; set; }
        /// <summary>
        /// DPF1 Ash
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? DPF1AshLoad { get; set; }
        /// <summary>
        /// Vida Restante da Embreagem (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? ClutchLifeRemaining { get; set; }
        /// <summary>
        /// Distância a Marcha Lenta para Retorno de Transmissão
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TransmissionService { get; set; }
        /// <summary>
        /// Humidade (0 to 250 RH%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? Humidity { get; set; }
        /// <summary>
        /// Auxília de nível de tanque (%)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? AuxiliaryTankLevel { get; set; }
        /// <summary>
        /// Rotação do motor (0 to 8192 RPM)
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? RPM { get; set; }
        /// <summary>
        /// Velocidade Real
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? WheelSpeed { get; set; }
        /// <summary>
        /// Taxa de consumo (L/h)
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? FuelRate { get; set; }
        /// <summary>
        /// Temperatura Ambiente
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? AmbientTemperature { get; set; }
        /// <summary>
        /// Acumulo para Eixo 1 
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? Axle1Weight { get; set; }
        /// <summary>
        /// Acumulo para Eixo 2
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? Axle2Weight { get; set; }
        /// <summary>
        /// Acumulo para Eixo 3
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? Axle3Weight { get; set; }
        /// <summary>
        /// Acumulo para Eixo 4
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? Axle4Weight { get; set; }
        /// <summary>
        /// Acumulo para Eixo 5
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? Axle5Weight { get; set; }
        /// <summary>
        /// Peso do Reboque
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? TrailerWeight { get; set; }
        /// <summary>
        /// Compartimento de Carga da Temperatura Ambiente
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? CargoAmbientTemperature { get; set; }
        /// <summary>
        /// Taxa de Velocidade por Distância por Quantidade de Combustível
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? InstantFuelEconomy { get; set; }
        /// <summary>
        /// Temperatura interna
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? InteriorTemperature { get; set; }
        /// <summary>
        /// Temperatura da Transmissão
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? TransmitionTemperature { get; set; }
        /// <summary>
        /// Peso do compartimento de Carga
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? CargoWeight { get; set; }
        /// <summary>
        /// Distância até próxima manutenção  
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? ServiceDistance { get; set; }
        /// <summary>
        /// Peso bruto
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? GrossVehicleWeight { get; set; }
        /// <summary>
        /// Range: INVALID, ou 0 a 64255 km (limitado a atualizar a cada 250km)
        /// </summary>
        [BsonIgnoreIfNull]
        public ushort? Range { get; set; }
        /// <summary>
        /// Total de combustível utilizado (litros)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TotalFuelUsed { get; set; }
        /// <summary>
        /// Total de horas do motor
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TotalEngineHours { get; set; }
        /// <summary>
        /// Total de KM realizado pelo caminhão
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TotalDistance { get; set; }
        /// <summary>
        /// Total de combustível utilizado em Alta-Resolução (litros)
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TotalFuelUsedHighResolution { get; set; }
        /// <summary>
        /// Total de KM realizado pelo caminhão em Alta-Resolução
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? TotalDistanceHighResolution { get; set; }
        /// <summary>
        /// Identificação do Trailer
        /// </summary>
        [BsonIgnoreIfNull]
        public ulong? TrailerID { get; set; }
        /// <summary>
        /// Estado de condição do pneu (bits de 1 a 64)
        /// </summary>
        [BsonIgnoreIfNull]
        public ulong? TireCondition { get; set; }
        /// <summary>
        /// Gasolina litros / Gás natural Kg
        /// </summary>
        [BsonIgnoreIfNull]
        public float? FuelInstant { get; set; }
    }
}
