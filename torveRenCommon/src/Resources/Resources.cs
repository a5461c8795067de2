// The labels the reports, e-mails and model read by key, as static strings (pt-BR).

namespace _torveRen.Resources.Tracking.Reports
{
    public static class Detailed
    {
        public static string And => "e";
        public static string BetweenDates => "Entre as datas";
        public static string ForDriver => "Por motorista";
        public static string ForVehicle => "Por veículo";
    }

    public static class History
    {
        public static string And => "e";
        public static string BetweenDates => "Entre as datas";
        public static string ForVehicle => "Por veículo";
        public static string Off => "Desligado";
        public static string On => "Ligado";
        public static string Period => "Período";
        public static string To => "até";
    }

    public static class Journey
    {
        public static string Address => "Endereço";
        public static string City => "Cidade";
        public static string Compensation => "Compensação";
        public static string Date => "Data";
        public static string DirectionFinished => "Direção finalizada";
        public static string DirectionStarted => "Direção iniciada";
        public static string Document => "Documento";
        public static string Driver => "Motorista";
        public static string Employer => "Empregador";
        public static string End => "Fim";
        public static string Enrolment => "Matrícula";
        public static string ExtraHourFifty => "Hora extra 50%";
        public static string ExtraHourHundred => "Hora extra 100%";
        public static string ExtraHourThirty => "Hora extra 30%";
        public static string Fault => "Falta";
        public static string Holiday => "Feriado";
        public static string Hospital => "Hospital";
        public static string LicenseNumber => "CNH";
        public static string Lute => "Luto";
        public static string MealFinished => "Refeição finalizada";
        public static string MealStarted => "Refeição iniciada";
        public static string NormalHour => "Hora normal";
        public static string Nursery => "Licença maternidade";
        public static string Repouse => "Repouso";
        public static string ShuntFinished => "Manobra finalizada";
        public static string ShuntStarted => "Manobra iniciada";
        public static string Start => "Início";
        public static string Total => "Total";
        public static string TripFinished => "Viagem finalizada";
        public static string TripStarted => "Viagem iniciada";
        public static string Type => "Tipo";
        public static string WaitFinished => "Espera finalizada";
        public static string WaitStarted => "Espera iniciada";
        public static string Wedding => "Casamento";
    }

    public static class JourneyDetail
    {
        public static string Title => "Detalhe da jornada";
        public static string TotalDirection => "Total de direção";
        public static string TotalJourney => "Total da jornada";
        public static string TotalMeal => "Total de refeição";
        public static string TotalRest => "Total de descanso";
        public static string Totals => "Totais";
    }

    public static class Statistics
    {
        public static string AverageSpeed => "Velocidade média";
        public static string Distance => "Distância";
        public static string Kilometers => "Quilômetros";
        public static string MaxSpeed => "Velocidade máxima";
        public static string NumberOfStops => "Número de paradas";
        public static string TimeVehicleOn => "Tempo com veículo ligado";
    }

    public static class Delivery
    {
        public static string Date => "Data";
        public static string Latitude => "Latitude";
        public static string Longitude => "Longitude";
    }
}

namespace _torveRen.Resources.Tracking.Alerts
{
    public static class Devices
    {
        public static string Acceleration => "Aceleração";
        public static string AreaIn => "Entrada na área";
        public static string AreaOut => "Saída da área";
        public static string Battery => "Bateria";
        public static string CanAlert => "Alerta CAN";
        public static string Deceleration => "Desaceleração";
        public static string Disabled => "Desativado";
        public static string Enabled => "Ativado";
        public static string EngMaxTemperatureExceed => "Temperatura do motor excedida";
        public static string EngMaxTemperatureNormal => "Temperatura do motor normalizada";
        public static string EngUpTime => "Tempo de motor ligado";
        public static string GeoFenceDistributionArea => "Área de distribuição";
        public static string Input => "Entrada";
        public static string Jammer => "Jammer";
        public static string LowBattery => "Bateria baixa";
        public static string MagnetConnected => "Ímã conectado";
        public static string MagnetDisconnected => "Ímã desconectado";
        public static string MaxIdlingTime => "Tempo máximo ocioso";
        public static string MaxTimeInsidePointOfInterest => "Tempo máximo no ponto de interesse";
        public static string Movement => "Movimento";
        public static string PeriodOfMovement => "Período de movimento";
        public static string RouteIn => "Entrada na rota";
        public static string RouteOut => "Saída da rota";
        public static string RpmMoving => "RPM em movimento";
        public static string RpmNormal => "RPM normalizado";
        public static string RpmStopped => "RPM parado";
        public static string Shutdown => "Desligamento";
        public static string SpeedExceed => "Excesso de velocidade";
        public static string SpeedRpmExceed => "Excesso de velocidade e RPM";
        public static string Temperature => "Temperatura";
        public static string Monday => "Segunda-feira";
        public static string Tuesday => "Terça-feira";
        public static string Wednesday => "Quarta-feira";
        public static string Thursday => "Quinta-feira";
        public static string Friday => "Sexta-feira";
        public static string Saturday => "Sábado";
        public static string Sunday => "Domingo";
    }
}

namespace _torveRen.Resources.Tracking.Expense
{
    public static class Report
    {
        public static string AverageByKm => "Média por km";
        public static string Date => "Data";
        public static string GroupByType => "Agrupado por tipo";
        public static string Odometer => "Odômetro";
        public static string Quantity => "Quantidade";
        public static string Total => "Total";
        public static string TotalByTypeResume => "Resumo do total por tipo";
    }
}

namespace _torveRen.Resources.Tracking.Fleet
{
    public static class Vehicle
    {
    }
}

namespace _torveRen.Resources.Tracking.Live
{
    public static class DevicesList
    {
        public static string Loading => "Carregando";
    }

    public static class Index
    {
        public static string Other => "Outro";
    }
}

namespace _torveRen.Resources.Tracking.TransitTime
{
    public static class Details
    {
        public static string Device => "Veículo";
        public static string EstimatedDistance => "Distância estimada";
        public static string EstimatedDuration => "Duração estimada";
    }
}

namespace _torveRen.Resources.Generic
{
    public static class Site
    {
        public static string Day => "Dia";
        public static string Hour => "Hora";
        public static string Minute => "Minuto";
        public static string Second => "Segundo";
        public static string Loading => "Carregando";
        public static string Diesel => "Diesel";
        public static string Ethanol => "Etanol";
        public static string Flex => "Flex";
        public static string GNV => "GNV";
        public static string Gas => "Gasolina";
        public static string NotSpecified => "Não especificado";
        public static string Monday => "Segunda-feira";
        public static string Tuesday => "Terça-feira";
        public static string Wednesday => "Quarta-feira";
        public static string Thursday => "Quinta-feira";
        public static string Friday => "Sexta-feira";
        public static string Saturday => "Sábado";
        public static string Sunday => "Domingo";
    }
}

namespace _torveRen.Resources.Erp.Leads
{
    public static class Index
    {
        public static string CompanyWithNoProfile => "Empresa sem perfil";
        public static string Contacted => "Contatado";
        public static string Converted => "Convertido";
        public static string Deleted => "Excluído";
        public static string InTest => "Em teste";
        public static string Openned => "Aberto";
        public static string ProposalNotAccepted => "Proposta não aceita";
        public static string ProposalSent => "Proposta enviada";
        public static string StandBy => "Em espera";
        public static string Submitted => "Enviado";
        public static string Visited => "Visitado";
    }
}

namespace _torveRen.Resources.Erp.Search
{
    public static class Index
    {
        public static string Code => "Código";
        public static string Description => "Descrição";
        public static string Document => "Documento";
        public static string Email => "E-mail";
        public static string SerialNumber => "Número de série";
        public static string TransactionId => "Transação";
        public static string Value => "Valor";
    }
}

namespace _torveRen.Resources.Erp.ServiceOrder
{
    public static class Index
    {
        public static string FinishWarningsReasonsWITHOUT_SIGNAL => "Sem sinal";
        public static string FinishWarningsReasonsINCORRECT_PROVIDER => "Operadora incorreta";
        public static string FinishWarningsReasonsINCORRECT_CONFIG_OF_IDENTIFIER => "Configuração incorreta do identificador";
        public static string FinishWarningsReasonsDIDNT_TEST_IDENTIFIER => "Identificador não testado";
        public static string FinishWarningsReasonsINCORRECT_CONFIG_OF_MAXIO => "Configuração incorreta do Maxio";
    }
}

namespace _torveRen.Resources.Erp.Users
{
    public static class Edit
    {
        public static string Active => "Ativo";
        public static string Deleted => "Excluído";
        public static string NoDevice => "Sem equipamento";
        public static string Stock => "Estoque";
        public static string Swapped => "Trocado";
        public static string None => "Nenhum";
        public static string Input1 => "Entrada 1";
        public static string Input2 => "Entrada 2";
    }
}

namespace _torveRen.Resources.Erp.Sales
{
    public static class After
    {
        public static string NoPhoneRegistered => "Nenhum telefone cadastrado";
    }
}

namespace _torveRen.Resources.General.Bills
{
    public static class Index
    {
        public static string Accepted => "Pago";
        public static string AwaitingBulkReturn => "Aguardando retorno";
        public static string AwaitingBulkSending => "Aguardando envio";
        public static string AwaitingInvoice => "Aguardando nota fiscal";
        public static string Cancelled => "Cancelado";
        public static string Pending => "Pendente";
        public static string Submitted => "Enviado";
    }
}

namespace _torveRen.Resources.General.Payments
{
    public static class Index
    {
        public static string Accepted => "Aceito";
        public static string BankDrop => "Baixa bancária";
        public static string Boleto => "Boleto";
        public static string Cancelled => "Cancelado";
        public static string Check => "Cheque";
        public static string CreditCard => "Cartão de crédito";
        public static string Deposit => "Depósito";
        public static string Money => "Dinheiro";
        public static string Submitted => "Enviado";
        public static string Transfer => "Transferência";
    }
}
