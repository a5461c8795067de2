/*
 * Builds the fixed table that links raw transmission-reason numbers from several device code
 * families to a readable Portuguese description and, for some entries, a Telemetry
 * TransmissionReason value. Each DeviceTransmissionReasonData entry sets one code property (Rst,
 * Vmais, Suntech, Maxtrack, Evt or NewTec), a Description, and an Event only where a mapping
 * exists. The static constructor fills a local list once and then publishes it through the codes
 * member, which other parts of this partial class can read. The Rst, Suntech, Maxtrack, Evt and
 * NewTec families reuse the same small numbers for unrelated meanings, so a lookup has to match on
 * the family as well as on the number.
 */
using static _torveRen.Common.Enumerator.Telemetry;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public static partial class DeviceTransmissionReason
{
    /// <summary>
    /// Runs once, before the first use of any static member of DeviceTransmissionReason, so the
    /// table is complete before anything can read it. Because the runtime performs type
    /// initialization only once, no locking is needed around the build. If this constructor threw,
    /// the runtime would raise TypeInitializationException on every later access to the type.
    /// Adding an entry here needs no other registration step. The entry must set exactly one code
    /// property, so that it is matched only within its own family.
    /// </summary>
    static DeviceTransmissionReason()
    {
        // The entries are not sorted by number. For example, the Maxtrack entries run 1, 10, 102,
        // 11, 12 and so on, so no reader can depend on position or use a binary search. Several
        // codes point to the same Event: Suntech 313 and 345 both give BATTERY_FAIL, and Maxtrack
        // 55 and 56 both give MAX_RPM_EXCEEDED. An Event therefore cannot be turned back into a
        // single code. Some descriptions also repeat inside a family: Suntech 317 and 329 are both
        // MOVENDO, and 348 and 349 are both CURVA. A description alone does not identify an entry.
        List<DeviceTransmissionReasonData> reasons = new()
        {
            new DeviceTransmissionReasonData
            {
                // The Rst family begins here. Its numbers have gaps; after 9 the next entry is 11,
                // and 14 through 19 are absent. A number with no entry has no description in this
                // table. None of the Rst entries set Event, so they give text only. The same
                // number 1 also appears as Vmais, Suntech, Maxtrack, Evt and NewTec entries, each
                // with a different meaning. Matching Rst = 1 has to check the Rst property itself,
                // not just the value 1.
                Rst = 1,
                Description = "TRACKING",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 2,
                Description = "TRACKING EM SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 3,
                Description = "IGNIÇÃO LIGADA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 4,
                Description = "IGNIÇÃO DESLIGADA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 5,
                Description = "ÍNICIO MODO SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 6,
                Description = "ACK DO SERVIDOR PARA O RASTREADOR",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 7,
                Description = "RESET DO RASTREADOR",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 8,
                Description = "SOLICITA TIMESTAMP",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 9,
                Description = "EVENTO RASTREADOR",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 11,
                Description = "RESPOSTA PARAMETROS",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 12,
                Description = "RESPOSTA INFORMAÇÕES DO MODEM",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 13,
                Description = "RESPOSTA POSIÇÃO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 20,
                Description = "EVENTO BOTÃO DE PÂNICO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 21,
                Description = "NACK DO SERVIDOR PARA O RASTREADOR",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 22,
                Description = "PERDA DA ANTENA GPS",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 23,
                Description = "CONEXÃO DA ANTENA GPS",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 24,
                Description = "JAMMER DETECTADO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 25,
                Description = "REMOÇÃO DA BATERIA EXTERNA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 26,
                Description = "CONEXÃO DA BATERIA EXTERNA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 27,
                Description = "REMOÇÃO DA BATERIA INTERNA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 28,
                Description = "CONEXÃO DA BATERIA INTERNA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 29,
                Description = "DADOS DE VIAGEM",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 30,
                Description = "DADOS DO ESTACIONAMENTO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 31,
                Description = "DEFEITO DE HARDWARE",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 34,
                Description = "ALVO EXECUTADO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 36,
                Description = "INÍCIO MODO SUPER SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 37,
                Description = "TRACKING EM SUPER SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 38,
                Description = "BLOQUEIO PELO ANTIFURTO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 39,
                Description = "DESBLOQUEIO PELO BOTÃO ANTIFURTO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 40,
                Description = "VIOLAÇÃO DO ANTIFURTO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 41,
                Description = "BLOQUEIO MANOBRISTA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 42,
                Description = "VIOLAÇÃO MANOBRISTA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 43,
                Description = "OPERADORA CONECTADA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 44,
                Description = "DEFEITO SENSOR TEMPERATURA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 45,
                Description = "EVENTO MACRO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 46,
                Description = "EVENTO FORMULÁRIO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 47,
                Description = "EVENTO EMBARCADO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 48,
                Description = "EVENTO ERRO DE SENHA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 51,
                Description = "EVENTO PERDA DE TECLADO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 55,
                Description = "EVENTO ID DO MOTORISTA",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 59,
                Description = "MOTOR OCIOSO",
            },
            
            new DeviceTransmissionReasonData
            {
                Rst = 61,
                Description = "TESTE DE NÚMERO DE IP",
            },
            
            new DeviceTransmissionReasonData
            {
                Rst = 63,
                Description = "RESPOSTA ID MOTORISTA CADASTRADO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 65,
                Description = "RESPOSTA ID CARRETA CADASTRADO",
            },
            new DeviceTransmissionReasonData
            {
                Rst = 69,
                Description = "RESPOSTA ID SLEEP CADASTRADO",
            },
            new DeviceTransmissionReasonData()
            {
                Vmais = 1,
                Description = "V+"
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 1,
                Description = "POSICIONAMENTO EM MODO SLEEP",
                Event = TransmissionReason.POSITION_TIME_SLEEP
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 2,
                Description = "POSICIONAMENTO POR TEMPO",
                Event = TransmissionReason.POSITION_TIME_MOVING
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 11,
                Description = "EMERGENCIA POR BOTÃO DE PANICO",
                Event = TransmissionReason.PANIC_ON
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 12,
                Description = "EMERGENCIA POR PARKING LOCK",
                Event = TransmissionReason.POSITION_TIME_SLEEP
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 13,
                Description = "EMERGENCIA POR REMOÇÃO DA BATERIA EXTERNA",
                Event = TransmissionReason.EXTERNAL_POWER_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 15,
                Description = "EMERGENCIA POR ANTIFURTO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 16,
                Description = "EMERGENCIA POR ANTIFURTO (PORTA)",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 17,
                Description = "EMERGENCIA POR MOVIMENTO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 18,
                Description = "EMERGENCIA POR ANTIFURTO (CHOQUE)",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 21,
                Description = "ENTRADA 1 DESATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 22,
                Description = "ENTRADA 1 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 23,
                Description = "ENTRADA 2 DESATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 24,
                Description = "ENTRADA 2 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 25,
                Description = "ENTRADA 3 DESATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 26,
                Description = "ENTRADA 3 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 31,
                Description = "VELOCIDADE EXCEDIDA",
                Event = TransmissionReason.MAX_SPEED_EXCEEDED
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 32,
                Description = "RETORNO DE VELOCIDADE EXCEDIDA",
                Event = TransmissionReason.NORMAL_SPEED_RETURN
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 33,
                Description = "ANTENA DESCONECTADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 34,
                Description = "ANTENA CONECTADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 35,
                Description = "AREA (SAÍDA)",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 36,
                Description = "AREA (ENTRADA)",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 38,
                Description = "ANTENA CORTADA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 39,
                Description = "DEEP SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 310,
                Description = "SAIDA DE DEEP SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 313,
                Description = "ERRO DE BATERIA INTERNA",
                Event = TransmissionReason.BATTERY_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 314,
                Description = "BATERIA DO VEÍCULO BAIXA",
                Event = TransmissionReason.EXTERNAL_POWER_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 315,
                Description = "BATIDA",
                Event = TransmissionReason.CRASH
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 316,
                Description = "COLISÃO",
                Event = TransmissionReason.BUMP
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 317,
                Description = "MOVENDO",
                Event = TransmissionReason.STOP_TO_MOVING
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 318,
                Description = "SAIDA DE ROTA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 319,
                Description = "ENTRADA DE ROTA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 329,
                Description = "MOVENDO",
                Event = TransmissionReason.STOP_TO_MOVING
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 331,
                Description = "PARADO",
                Event = TransmissionReason.MOVING_TO_STOP
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 333,
                Description = "IGNIÇÃO LIGADA",
                Event = TransmissionReason.IGNITION_ON
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 334,
                Description = "IGNIÇÃO DESLIGADA",
                Event = TransmissionReason.IGNITION_OFF
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 340,
                Description = "BATERIA EXTERNA OK",
                Event = TransmissionReason.EXTERNAL_POWER_OK
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 341,
                Description = "FALHA DE BATERIA EXTERNA",
                Event = TransmissionReason.EXTERNAL_POWER_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 344,
                Description = "BATERIA INTERNA CONECTADA",
                Event = TransmissionReason.BATTERY_OK
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 345,
                Description = "BATERIA INTERNA DESCONECTADA",
                Event = TransmissionReason.BATTERY_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 346,
                Description = "ACELERAÇÃO",
                Event = TransmissionReason.HARSH_ACCELERATION
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 347,
                Description = "FRENAGEM",
                Event = TransmissionReason.HARSH_BRAKING
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 348,
                Description = "CURVA",
                Event = TransmissionReason.SHARP_CURVE
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 349,
                Description = "CURVA",
                Event = TransmissionReason.SHARP_CURVE
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 350,
                Description = "JAMMING DETECTADO",
                Event = TransmissionReason.JAMMING_ON
            },
            
            new DeviceTransmissionReasonData
            {
                Suntech = 359,
                Description = "LOGIN DO MOTORISTA",
                Event = TransmissionReason.LOGIN_DRIVER
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 360,
                Description = "LOGOUT MOTORISTA",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 361,
                Description = "EXCESSO DE TEMPO PARADO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 362,
                Description = "EXCESSO DE TEMPO PARADO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 363,
                Description = "DEAD CENTER",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 364,
                Description = "RPM EXCEDIDO",
                Event = TransmissionReason.MAX_RPM_EXCEEDED
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 365,
                Description = "RPM CALIBRADO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 366,
                Description = "ODOMETRO CALIBRADO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 367,
                Description = "ODOMETRO CALIBRADO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 368,
                Description = "ACC CALIBRADO",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 399,
                Description = "EQUIPAMENTO LIGADO",
                Event = TransmissionReason.DEVICE_POWER_ON
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 102,
                Description = "BATERIA BAIXA",
                Event = TransmissionReason.BATTERY_LOW
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 103,
                Description = "EQUIPAMENTO DESLIGADO",
                Event = TransmissionReason.DEVICE_POWER_OFF
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 104,
                Description = "CAIXA DO PORTÁTIL ABERTA",
                Event = TransmissionReason.PACKAGE_OPEN
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 105,
                Description = "DETECTADO PRESENÇA DE RF",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 106,
                Description = "FIM DE PRESENÇA DE RF",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 107,
                Description = "EMERGENCIA POR GPRS/RF",
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 108,
                Description = "PACOTE LORAWAN",
                Event = TransmissionReason.LORA_DATA
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 109,
                Description = "TEMPERATURA EXCEDIDA",
                Event = TransmissionReason.HIGH_TEMPERATURE
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 110,
                Description = "EQUIPAMENTO LIGADO",
                Event = TransmissionReason.DEVICE_POWER_ON
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 111,
                Description = "EMERGENCIA POR LORAWAN",
                Event = TransmissionReason.LORA_DATA
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 112,
                Description = "EVENTO POR LORAWAN",
                Event = TransmissionReason.LORA_DATA
            },
            new DeviceTransmissionReasonData
            {
                Suntech = 113,
                Description = "ALERTA POR LORAWAN",
                Event = TransmissionReason.LORA_DATA
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 1,
                Description = "MÓDULO ENERGIZADO",
                Event = TransmissionReason.DEVICE_POWER_ON
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 10,
                Description = "IGNIÇÃO DESLIGADA",
                Event = TransmissionReason.IGNITION_OFF
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 102,
                Description = "ROTEIRIZAÇÃO HABILITADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 11,
                Description = "PÂNICO ATIVADO",
                Event = TransmissionReason.PANIC_ON
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 12,
                Description = "PÂNICO DESATIVADO",
                Event = TransmissionReason.POSITION_TIME_SLEEP
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 13,
                Description = "ENTRADA 1 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 14,
                Description = "ENTRADA 1 ABERTA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 15,
                Description = "ENTRADA 2 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 16,
                Description = "ENTRADA 2 ABERTA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 17,
                Description = "ENTRADA 3 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 18,
                Description = "ENTRADA 3 ABERTA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 19,
                Description = "ENTRADA 4 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 2,
                Description = "RE-CONEXÃO GPRS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 20,
                Description = "ENTRADA 4 ABERTA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 21,
                Description = "G-SENSOR: MOVIMENTO",
                Event = TransmissionReason.STOP_TO_MOVING
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 22,
                Description = "G-SENSOR: PARADO",
                Event = TransmissionReason.MOVING_TO_STOP
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 23,
                Description = "ANTIFURTO ALARMADO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 24,
                Description = "FALHA DE ACESSÓRIO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 25,
                Description = "FALHA DE ENERGIA EXTERNA",
                Event = TransmissionReason.EXTERNAL_POWER_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 26,
                Description = "ENERGIA EXTERNA OK",
                Event = TransmissionReason.EXTERNAL_POWER_OK
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 27,
                Description = "FALHA DA ANTENA GPS",
                Event = TransmissionReason.GPS_LOST
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 28,
                Description = "ANTENA GPS OK",
                Event = TransmissionReason.GPS_FIX
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 29,
                Description = "PACOTE RECEBIDO DE UM ACESSÓRIO WIRELESS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 3,
                Description = "INTERVALO DE TRANSMISSÃO PARADO",
                Event = TransmissionReason.POSITION_TIME_SLEEP
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 30,
                Description = "ENTROU EM MODO SLEEP",
                Event = TransmissionReason.POSITION_TIME_SLEEP
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 31,
                Description = "SAÍDA 1 ATIVADA",
                Event = TransmissionReason.OUTPUT_1
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 32,
                Description = "SAÍDA 1 DESATIVADA",
                Event = TransmissionReason.OUTPUT_1
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 33,
                Description = "SAÍDA 2 ATIVADA",
                Event = TransmissionReason.OUTPUT_2
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 34,
                Description = "SAÍDA 2 DESATIVADA",
                Event = TransmissionReason.OUTPUT_2
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 35,
                Description = "SAÍDA 3 ATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 36,
                Description = "SAÍDA 3 DESATIVADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 37,
                Description = "VELOCIDADE MÁXIMA EXCEDIDA",
                Event = TransmissionReason.MAX_SPEED_EXCEEDED
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 38,
                Description = "VELOCIDADE NORMALIZADA",
                Event = TransmissionReason.NORMAL_SPEED_RETURN
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 39,
                Description = "ENTRADA EM ÁREA DE CONTROLE",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 4,
                Description = "INTERVALO DE TRANSMISSÃO EM MOVIMENTO",
                Event = TransmissionReason.POSITION_TIME_MOVING
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 40,
                Description = "SAÍDA DE ÁREA DE CONTROLE",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 41,
                Description = "FALHA NA BATERIA DE BACKUP",
                Event = TransmissionReason.BATTERY_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 42,
                Description = "BATERIA E BACKUP OK",
                Event = TransmissionReason.NORMAL_SPEED_RETURN
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 43,
                Description = "POSIÇÃO REENVIADA POR FALHA DE ENVIO NA PRIMEIRA TENTATIVA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 44,
                Description = "POSIÇÃO REQUISITADA POR SMS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 45,
                Description = "VIOLAÇÃO DO MÓDULO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 46,
                Description = "LIMITE DO SENSOR FRENTE - TRÁS ATINGIDO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 47,
                Description = "LIMITE DO SENSOR LATERAL ATINGIDO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 48,
                Description = "LIMITE DO SENSOR VERTICAL ATINGIDO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 49,
                Description = "ALTERAÇÃO NA DIREÇÃO RECEBIDA PELO GPS",
                Event = TransmissionReason.DIRECTION_CHANGED
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 5,
                Description = "INTERVALO DE TRANSMISSÃO EM PÂNICO",
                Event = TransmissionReason.PANIC_ON
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 50,
                Description = "TRANSMISSÃO REALIZADA NO MESMO MOMENTO DO ENVIO DE UMA POSIÇÃO POR SMS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 51,
                Description = "MXT DESLIGADO",
                Event = TransmissionReason.DEVICE_POWER_OFF
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 52,
                Description = "ANTIFURTO PASSA PARA O ESTADO NORMAL",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 53,
                Description = "DETECÇÃO DE JAMMING",
                Event = TransmissionReason.JAMMING_ON
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 54,
                Description = "MÓDULO DETECTA QUE NÃO ESTÁ MAIS EM SITUAÇÃO DE JAMMING",
                Event = TransmissionReason.JAMMING_OFF
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 55,
                Description = "ALTA ROTAÇÃO EM MOVIMENTO",
                Event = TransmissionReason.MAX_RPM_EXCEEDED
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 56,
                Description = "ALTA ROTAÇÃO EM PONTO NEUTRO",
                Event = TransmissionReason.MAX_RPM_EXCEEDED
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 57,
                Description = "DETECÇÃO DE VELOCIDADE EM PONTO NEUTRO(BANGUELA)",
                Event = TransmissionReason.SPEED_ON_NEUTRAL_EXCESS
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 58,
                Description = "FALHA DE GPS (SINCRONIZAÇÃO COM SATÉLITES)",
                Event = TransmissionReason.GPS_LOST
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 59,
                Description = "TRANSMISSÃO POR DISTÂNCIA",
                Event = TransmissionReason.DISTANCE_THRESHOLD
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 6,
                Description = "CONFIGURAÇÃO DE ENTRADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 60,
                Description = "FALHA DE ALIMENTAÇÃO E GPS",
                Event = TransmissionReason.EXTERNAL_POWER_FAIL
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 61,
                Description = "AGPS REQUERIDO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 62,
                Description = "STATUS DA TAG MUDOU",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 63,
                Description = "STATUS DA BATERIA DA TAG MUDOU",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 64,
                Description = "LINK BROKEN",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65,
                Description = "ENTRADA EXPAND MUDOU",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65479,
                Description = "ARQUIVOS DESCOMPACTADOS SEM SUCESSO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65480,
                Description = "ARQUIVOS DESCOMPACTADOS COM SUCESSO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65481,
                Description = "HODÔMETRO CALIBRADO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65482,
                Description = "RPM CALIBRADO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65483,
                Description = "SENHA ALTERADA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65484,
                Description = "SENHA INCORRETA (3X)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65485,
                Description = "ESTADO DO SD CARD ALTERADO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65486,
                Description = "MUDANÇA DE DIREÇÃO",
                Event = TransmissionReason.DIRECTION_CHANGED
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65487,
                Description = "IDENTIFICAÇÃO DE IBUTTON",
                Event = TransmissionReason.LOGIN_DRIVER
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65488,
                Description = "DADO LIVRE ENVIADO VIA SATELTIAL REDUZIDO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65489,
                Description = "ACK DE MENSAGEM DE DADO LIVRE",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65490,
                Description = "ENVIO DE TOKEN",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65491,
                Description = "ACK DE MENSAGEM DE DADO LIVRE",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65492,
                Description = "ALTERAÇÃO DE UTILIZAÇÃO DE SIM CARD",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65493,
                Description = "ENVIO DE CONFIRMAÇÃO DE LEITURA DE MACRO PREENCHIDA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65494,
                Description = "ENVIO DE CONFIRMAÇÃO DE LEITURA DE MENSAGEM DE TEXTO LIVRE",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65495,
                Description = "ENVIO DE MACRO OU MENSAGEM DE TEXTO LIVRE PELO TERMINAL (TD50/TD60)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65496,
                Description = "NÚMERO DE EVENTOS DE AÇÕES EMBARCADAS É MAIOR QUE O PERMITIDO POR POSIÇÃO. ESTE ITEM FORÇA UM NOVO PACOTE COM O RESTANTE DAS POSIÇÕES.",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65501,
                Description = "FINALIZAÇÃO DO DELTA DE TELEMETRIA",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65502,
                Description = "EVENTO(S) DE ACELERÔMETRO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65505,
                Description = "RECEBER O COMANDO PARA FORÇAR CONEXÃO GPRS POR X MINUTOS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65506,
                Description = "DETECÇÃO DE ABERTURA DE ROTA (FUNCIONALIDADE VIAGEM)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65507,
                Description = "DIREÇÃO ERRADA DE PONTO ESPERADO DA ROTA EMBARCADA (FUNCIONALIDADE VIAGEM)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65508,
                Description = "SEQUÊNCIA ERRADA DE PONTO ESPERADO DA ROTA EMBARCADA (FUNCIONALIDADE VIAGEM)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65509,
                Description = "ALTERAÇÃO DO ESTADO DE PÂNICO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65510,
                Description = "ALTERAÇÃO DO ESTADO DE ALARME",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65511,
                Description = "DESLIGAR O PINO DE IGNIÇÃO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65512,
                Description = "LIGAR O PINO DE IGNIÇÃO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65514,
                Description = "FORÇADA PELO LUA VIA GPRS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65515,
                Description = "ENTRAR NO MODO SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65516,
                Description = "ENTRAR NO MODO LOW POWER",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65517,
                Description = "ALTERAÇÃO DO ESTADO DO SENSOR DA TAMPA FRONTAL",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65519,
                Description = "O SINAL GPS SAIR DE INVALIDO PARA VÁLIDO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65520,
                Description = "ENTRAR NO MODO DE FORÇAR GPRS",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65521,
                Description = "ENVIO DE DADO LIVRE VIA WIFI DO GATEWAY PARA O MÓDULO QUANDO ESTE ESTIVER EM MODO GPRS FORÇADO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65522,
                Description = "ENVIO DE DADO LIVRE CONFIRMADO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65523,
                Description = "ENVIO DE DADO LIVRE",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65524,
                Description = "SAIR EM UM PONTO DA ROTA (FUNCIONALIDADE VIAGEM)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65525,
                Description = "ENTRAR EM UM PONTO DA ROTA (FUNCIONALIDADE VIAGEM)",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65526,
                Description = "INTERVALO DE TRANSMISSÃO EM MODO SLEEP",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65527,
                Description = "INTERVALO DE TRANSMISSÃO EM LOW POWER",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65529,
                Description = "INTERVALO DE TRANSMISSÃO POR BATERIA INTERNA GSM",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65530,
                Description = "INTERVALO DE TRANSMISSÃO POR PÂNICO EM MODO SATELITAL",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65531,
                Description = "INTERVALO DE TRANSMISSÃO POR PÂNICO GSM",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65532,
                Description = "INTERVALO DE TRANSMISSÃO POR IGNIÇÃO DESLIGADA EM MODO SATELITAL",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65533,
                Description = "INTERVALO DE TRANSMISSÃO POR IGNIÇÃO DESLIGADA GSM",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65534,
                Description = "INTERVALO DE TRANSMISSÃO POR IGNIÇÃO LIGADA EM MODO SATELITAL",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 65535,
                Description = "INTERVALO DE TRANSMISSÃO POR IGNIÇÃO LIGADA GSM",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 66,
                Description = "TAG ACCESSORIES STATUS CHANGED FROM 0 TO 1",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 7,
                Description = "REQUISIÇÃO DO SERVIDOR",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 75,
                Description = "DADOS RS232 RECEBIDO",
                Event = TransmissionReason.TDI
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 78,
                Description = "VELOCIDADE ESPECIAL EXCEDIDA",
                Event = TransmissionReason.MAX_SPEED_RAIN_EXCEEDED
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 79,
                Description = "VELOCIDADE ESPECIAL NORMALIZADA",
                Event = TransmissionReason.NORMAL_SPEED_RAIN_RETURN
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 8,
                Description = "POSIÇÃO VÁLIDA APÓS INTERVALO DE TRANSMISSÃO",
            },
            new DeviceTransmissionReasonData
            {
                Maxtrack = 9,
                Description = "IGNIÇÃO LIGADA",
                Event = TransmissionReason.IGNITION_ON
            },
            new DeviceTransmissionReasonData
            {
                Evt = 0,
                Description = "MOTIVO DESCONHECIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 1,
                Description = "IGNIÇÃO LIGADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 2,
                Description = "IGNIÇÃO DESLIGADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 3,
                Description = "POSICIONAMENTO POR TEMPO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 4,
                Description = "POSICIONAMENTO EM MODO SLEEP"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 5,
                Description = "VELOCIDADE MÁXIMA EXCEDIDA COM/SEM TOLERÂNCIA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 6,
                Description = "RETORNO A VELOCIDADE NORMAL"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 7,
                Description = "VELOCIDADE MÁXIMA EM CHUVA EXCEDIDA COM/SEM TOLERÂNCIA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 8,
                Description = "RETORNO A VELOCIDADE NORMAL EM CHUVA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 9,
                Description = "RPM MÁXIMO EXCEDIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 10,
                Description = "RETORNO AO RPM NORMAL"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 11,
                Description = "ACELERAÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 12,
                Description = "FRENAGEM"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 13,
                Description = "CURVA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 14,
                Description = "COLISÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 15,
                Description = "BATIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 16,
                Description = "RECONSTRUÇÃO DE ROTA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 17,
                Description = "PÂNICO LIGADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 18,
                Description = "PÂNICO DESLIGADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 19,
                Description = "JAMMING LIGADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 20,
                Description = "JAMMING DESLIGADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 21,
                Description = "REQUISIÇÃO DE POSIÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 22,
                Description = "FALHA NA ALIMENTAÇÃO EXTERNA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 23,
                Description = "ALIMENTAÇÃO EXTERNA OK"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 24,
                Description = "IDENTIFICAÇÃO DO MOTORISTA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 25,
                Description = "LOGOUT DO MOTORISTA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 26,
                Description = "TIMEOUT DE IDENTIFICAÇÃO DO MOTORISTA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 27,
                Description = "IDENTIFICAÇÃO DO PASSAGEIRO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 28,
                Description = "TEMPERATURA DO SENSOR"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 29,
                Description = "MACRO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 30,
                Description = "INÍCIO DE JORNADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 31,
                Description = "FIM DE JORNADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 32,
                Description = "INÍCIO DE REFEIÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 33,
                Description = "FIM DE REFEIÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 34,
                Description = "INÍCIO DE ESPERA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 35,
                Description = "FIM DE ESPERA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 36,
                Description = "INÍCIO DE MANOBRA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 37,
                Description = "FIM DE MANOBRA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 38,
                Description = "INÍCIO DE DESCANSO TEMPO DE DIREÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 39,
                Description = "FIM DE DESCANSO TEMPO DE DIREÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 46,
                Description = "INICIO DE VELOCIDADE EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 47,
                Description = "INICIO DE MOTOR OCIOSO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 48,
                Description = "MOVENDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 49,
                Description = "PARADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 50,
                Description = "FIM DE MOTOR OCIOSO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 51,
                Description = "TOLERANCIA DE MOTOR OCIOSO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 52,
                Description = "EQUIPAMENTO DESLIGADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 53,
                Description = "EQUIPAMENTO LIGADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 54,
                Description = "POSICIONAMENTO EM MODO JAMMER"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 55,
                Description = "POSICIONAMENTO EM MODO PANICO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 56,
                Description = "POSICIONAMENTO POR BATERIA INTERNA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 57,
                Description = "POSICIONAMENTO POR ACELEROMETRO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 58,
                Description = "PACOTE LORA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 59,
                Description = "TEMPERATURA ALTA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 60,
                Description = "MUDANÇA DE DIREÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 61,
                Description = "POSICIONAMENTO POR DISTANCIA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 62,
                Description = "FALHA DE BATERIA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 63,
                Description = "BATERIA OK"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 64,
                Description = "BATERIA BAIXA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 65,
                Description = "SAÍDA 1 MAXIO ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 66,
                Description = "SAÍDA 2 MAXIO ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 67,
                Description = "SAÍDA 1 ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 68,
                Description = "SAÍDA 2 ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 69,
                Description = "TDI/TCOM"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 70,
                Description = "TEMPO MÁXIMO EM PONTO NEUTRO EXCEDIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 71,
                Description = "FIM DE TEMPO EM PONTO NEUTRO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 72,
                Description = "TEMPO DE MOTOR OCIOSO EXCEDIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 75,
                Description = "MOTORISTA NÃO IDENTIFICADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 76,
                Description = "MOTORISTA NÃO CADASTRADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 77,
                Description = "RETORNO A VELOCIDADE NORMAL"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 78,
                Description = "COMANDO SERIAL CONFIRMADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 79,
                Description = "GPS FIXO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 80,
                Description = "GPS PERDIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 81,
                Description = "TEMPERATURA MÁXIMA DO MOTOR EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 82,
                Description = "RETORNO A TEMPERATURA NORMAL DO MOTOR"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 83,
                Description = "DIAGNOSTICO CAN BUS"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 84,
                Description = "ISCA VIOLADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 85,
                Description = "TEMPERATURA DO SENSOR EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 86,
                Description = "IMOBILIZADOR DESATIVADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 87,
                Description = "ACELERAÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 88,
                Description = "FRENAGEM"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 89,
                Description = "CURVA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 90,
                Description = "INICIO DE VELOCIDADE EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 91,
                Description = ""
            },
            new DeviceTransmissionReasonData
            {
                Evt = 92,
                Description = "TOLERANCIA DE VELOCIDADE EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 93,
                Description = "RETORNO DE TOLERANCIA DE VELOCIDADE EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 94,
                Description = "DENTRO DA AREA EMBARCADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 95,
                Description = "FORA DA AREA EMBARCADA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 96,
                Description = "POSICIONAMENTO POR VIA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 97,
                Description = "BLOQUEADO POR PERIODO PERMITIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 98,
                Description = "DESBLOQUEADO POR PERIODO PERMITIDO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 99,
                Description = "LEITURA DE FW CORRETA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 100,
                Description = "TIMEOUT LEITURA DE FW"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 101,
                Description = "LEITURA DO CARTÃO CORRETA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 102,
                Description = "LEITURA DO CARTÃO INCORRETA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 103,
                Description = "TIMEOUT DE LEITURA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 104,
                Description = "FALHA NO TESTE"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 105,
                Description = "TESTE FINALIZADO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 106,
                Description = "POSICIONAMENTO EM VELOCIDADE EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 107,
                Description = "NIVEL DE TANQUE BAIXO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 108,
                Description = "NIVEL DE ARLA BAIXO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 109,
                Description = "ABASTECIMENTO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 110,
                Description = "PONTO NEUTRO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 111,
                Description = "RETORNO DE PONTO NEUTRO"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 112,
                Description = "MOTOR DESLIGADO APÓS PARAR"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 113,
                Description = "KICKDOWN"
            },
            new DeviceTransmissionReasonData
            {
                Evt = 114,
                Description = "USO DE CIGARRO",
                Event = TransmissionReason.CIGARETTE
            },
            new DeviceTransmissionReasonData
            {
                Evt = 115,
                Description = "FADIGA LEVE",
                Event = TransmissionReason.SOMNOLENCE_LIGHT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 116,
                Description = "FADIGA PESADA",
                Event = TransmissionReason.SOMNOLENCE_DEEP
            },
            new DeviceTransmissionReasonData
            {
                Evt = 117,
                Description = "DISTRAÇÃO",
                Event = TransmissionReason.NOT_LOOKING_FORWARD
            },
            new DeviceTransmissionReasonData
            {
                Evt = 118,
                Description = "FALHA DE RECONHECIMENTO",
                Event = TransmissionReason.FACE_DEVIATION
            },
            new DeviceTransmissionReasonData
            {
                Evt = 119,
                Description = "USO DE CELULAR",
                Event = TransmissionReason.CELLPHONE
            },
            new DeviceTransmissionReasonData
            {
                Evt = 120,
                Description = "COLISÃO FRONTAL",
                Event = TransmissionReason.FORWARD_COLLISION
            },
            new DeviceTransmissionReasonData
            {
                Evt = 121,
                Description = "VEÍCULO SAIU DA PISTA",
                Event = TransmissionReason.LANE_DEPARTURE
            },
            new DeviceTransmissionReasonData
            {
                Evt = 122,
                Description = "VEÍCULO ESTÁ MUITO PRÓXIMO DO VEÍCULO DA FRENTE",
                Event = TransmissionReason.VEHICLE_TOO_CLOSE
            },
            new DeviceTransmissionReasonData
            {
                Evt = 123,
                Description = "VEÍCULO COLIDIU COM PEDESTRE",
                Event = TransmissionReason.PEDESTRIAN_COLLISION
            },
            new DeviceTransmissionReasonData
            {
                Evt = 124,
                Description = "VEÍCULO ESTÁ MUDANDO DE PISTA FREQUENTEMENTE",
                Event = TransmissionReason.FREQUENT_LANE_CHANGE
            },
            new DeviceTransmissionReasonData
            {
                Evt = 150,
                Description = "ECU INICIANDO",
                Event = TransmissionReason.XIRGO_AWAKENING_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 151,
                Description = "ECU PRONTA PARA ADORMECER",
                Event = TransmissionReason.XIRGO_READY_TO_SLEEP_EVENT
            },
            new DeviceTransmissionReasonData()
            {
                Evt = 152,
                Description = "MÁQUINA PARADA COM A IGNIÇÃO LIGADA",
                Event = TransmissionReason.MACHINE_IN_IDLE_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 153,
                Description = "MÁQUINA ESTÁ SE DESLOCANDO",
                Event = TransmissionReason.MACHINE_DISLOCATING_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 154,
                Description = "MÁQUINA ESTÁ SENDO DESLOCADA/TRANSPORTADA",
                Event = TransmissionReason.MACHINE_BEING_DISLOCATED_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 155,
                Description = "MÁQUINA ESTÁ TRABALHANDO",
                Event = TransmissionReason.MACHINE_WORKING_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 156,
                Description = "MÁQUINA APENAS EM MEIA CHAVE",
                Event = TransmissionReason.MACHINE_ACCESSORY_KEY_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 157,
                Description = "MÁQUINA FOI DESLIGADA",
                Event = TransmissionReason.MACHINE_TURNED_OFF
            },
            new DeviceTransmissionReasonData
            {
                Evt = 160,
                Description = "ECU ENVIOU PACOTES OFFLINE P/ BRIDGE",
                Event = TransmissionReason.XIRGO_READY_SINC_MEMO_PACKS_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 161,
                Description = "ECU RECONECTANDO A REDE",
                Event = TransmissionReason.GALILEO_HEAD_PACK_EVENT
            },
            new DeviceTransmissionReasonData
            {
                Evt = 162,
                Description = "DEBUG",
                Event = TransmissionReason.DEBUG_MODE_ACTIVE
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 0,
                Description = "MOTIVO DESCONHECIDO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 1,
                Description = "IGNIÇÃO LIGADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 2,
                Description = "IGNIÇÃO DESLIGADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 3,
                Description = "POSICIONAMENTO POR TEMPO EM MOVIMENTO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 4,
                Description = "POSICIONAMENTO EM MODO SLEEP"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 5,
                Description = "VELOCIDADE MÁXIMA EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 6,
                Description = "RETORNO A VELOCIDADE NORMAL"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 7,
                Description = "VELOCIDADE MÁXIMA EM CHUVA EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 8,
                Description = "RETORNO A VELOCIDADE NORMAL EM CHUVA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 9,
                Description = "RPM MÁXIMO EXCEDIDO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 10,
                Description = "RETORNO AO RPM NORMAL"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 11,
                Description = "ACELERAÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 12,
                Description = "FRENAGEM"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 13,
                Description = "CURVA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 14,
                Description = "COLISÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 15,
                Description = "BATIDA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 16,
                Description = "RECONSTRUÇÃO DE ROTA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 17,
                Description = "PÂNICO LIGADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 18,
                Description = "PÂNICO DESLIGADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 19,
                Description = "JAMMING LIGADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 20,
                Description = "JAMMING DESLIGADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 21,
                Description = "REQUISIÇÃO DE POSIÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 22,
                Description = "FALHA NA ALIMENTAÇÃO EXTERNA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 23,
                Description = "ALIMENTAÇÃO EXTERNA OK"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 24,
                Description = "IDENTIFICAÇÃO DO MOTORISTA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 25,
                Description = "LOGOUT DO MOTORISTA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 26,
                Description = "TIMEOUT DE IDENTIFICAÇÃO DO MOTORISTA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 27,
                Description = "IDENTIFICAÇÃO DO PASSAGEIRO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 28,
                Description = "TEMPERATURA DO SENSOR"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 29,
                Description = "MACRO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 30,
                Description = "INÍCIO DE JORNADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 31,
                Description = "FIM DE JORNADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 32,
                Description = "INÍCIO DE REFEIÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 33,
                Description = "FIM DE REFEIÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 34,
                Description = "INÍCIO DE ESPERA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 35,
                Description = "FIM DE ESPERA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 36,
                Description = "INÍCIO DE MANOBRA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 37,
                Description = "FIM DE MANOBRA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 38,
                Description = "INÍCIO DE DESCANSO TEMPO DE DIREÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 39,
                Description = "FIM DE DESCANSO TEMPO DE DIREÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 46,
                Description = "VELOCIDADE MÁXIMA EXCEDIDA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 47,
                Description = "EXCESSO DE TEMPO PARADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 48,
                Description = "MOVENDO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 49,
                Description = "PARADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 50,
                Description = "FIM DE TEMPO PARADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 51,
                Description = "FIM DE TEMPO PARADO COM IGNIÇÃO LIGADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 52,
                Description = "EQUIPAMENTO DESLIGADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 53,
                Description = "EQUIPAMENTO LIGADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 54,
                Description = "POSICIONAMENTO EM MODO JAMMER"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 55,
                Description = "POSICIONAMENTO EM MODO PANICO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 56,
                Description = "POSICIONAMENTO POR BATERIA INTERNA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 57,
                Description = "POSICIONAMENTO POR ACELEROMETRO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 58,
                Description = "PACOTE LORA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 59,
                Description = "TEMPERATURA ALTA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 60,
                Description = "MUDANÇA DE DIREÇÃO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 61,
                Description = "POSICIONAMENTO POR DISTANCIA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 62,
                Description = "FALHA DE BATERIA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 63,
                Description = "BATERIA OK"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 64,
                Description = "BATERIA BAIXA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 65,
                Description = "SAÍDA 1 MAXIO ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 66,
                Description = "SAÍDA 2 MAXIO ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 67,
                Description = "SAÍDA 1 ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 68,
                Description = "SAÍDA 2 ALTERADA"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 69,
                Description = "TDI/TCOM"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 70,
                Description = "TEMPO MÁXIMO EM PONTO NEUTRO EXCEDIDO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 71,
                Description = "FIM DE TEMPO EM PONTO NEUTRO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 72,
                Description = "TEMPO DE MOTOR OCIOSO EXCEDIDO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 75,
                Description = "MOTORISTA NÃO IDENTIFICADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 76,
                Description = "MOTORISTA NÃO CADASTRADO"
            },
            new DeviceTransmissionReasonData
            {
                NewTec = 77,
                Description = "RETORNO A VELOCIDADE NORMAL"
            }
        };
        // The table is published only after every entry has been added, so a reader sees the
        // finished table and never a partial one. The list reference itself is stored, not a copy.
        // Any code that adds, removes or changes items through codes changes the one shared table
        // that every later caller sees.
        codes = reasons;
    }
}
