namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Values are implicit and positional. Inserting or reordering members shifts every value after
    /// the change, which breaks any stored numbers, so new members go at the end.
    /// </summary>
    public enum EnumPermission
    {
        // Admin        
        ALL,
        ADMINISTRATOR,

        // Comercial
        ERP_ALL,
        ERP_MY_USER,
        ERP_EDIT_USER,
        ERP_EDIT_USER_SAAS,
        ERP_EDIT_DEVICE,
        ERP_EDIT_BILL,        
        ERP_MOVE_PLAN,
        ERP_DELETE_PLAN,
        ERP_EDIT_VALUE,
        ERP_LEADS,
        ERP_SIMCARD_CONTROL,

        ERP_ACTIVITY,
        ERP_MESSAGES,
        ERP_PRODUCTS,
        ERP_INSTALLERS,
        ERP_ORDER_SERVICE,
        ERP_CONTRACT,
        ERP_CONTRACT_DETAIL,
        ERP_USERS_LIST,
        ERP_DEVICES_LIST,
        ERP_INCOMING,
        ERP_BANK_TRANSACTION,
        ERP_DEVICE_DIAGNOSTIC,
        ERP_SERVER,
        ERP_ERROR,
        ERP_HELP,
        ERP_ARCHIVE_TERMS,
        ERP_FINISH_TEST,
        ERP_CANCEL_TEST,
        ERP_ACCESS_VIDEO,
        ERP_COMMERCIAL,
        ERP_OPERATIONAL_INFORMATION,
        ERP_STOCK,
        ERP_ADD_STOCK,
        ERP_EDIT_STOCK,
        ERP_MOVE_STOCK,
        ERP_DISCARD_STOCK,
        ERP_UNINSTALL_STOCK,
        ERP_BLOCK_UNBLOCK_USER,

        // Rastreamento
        TRACKING_DASHBOARD,

        // Mestre
        TRACKING_MASTER,
        TRACKING_LOCATE,

        // Relatórios
        TRACKING_REPORT_CONTROL_AREA,
        TRACKING_AREATYPE,
        TRACKING_REPORT_POSITIONS,
        TRACKING_REPORT_USAGE,
        TRACKING_REPORT_SCHEDULE,
        TRACKING_REPORT_SENSORS,
        TRACKING_REPORT_DRIVER,
        TRACKING_REPORT_PASSENGER,

        // Telemetria
        TRACKING_TELEMETRY_PRODUCTIVITY,
        TRACKING_TELEMETRY_USAGE,
        TRACKING_TELEMETRY_CONSUMPTION,

        // Mensagens
        TRACKING_MESSAGES,

        // Alerta - Zona de controle
        TRACKING_CONTROL_AREA,
        TRACKING_CONTROL_AREA_VIEW,
        TRACKING_CONTROL_AREA_SCHEDULE,

        // Livro caixa
        TRACKING_PASSBOOK,

        // Alerta - Alerta
        TRACKING_ALERT_VIEW_LIST,
        TRACKING_ALERT_DEVICE,

        // Alerta - Leitura
        TRACKING_READ_ONLY_DEVICE,

        // Alerta - Zona de Controle
        TRACKING_ALERT_CONTROL_AREA,

        // Espelhamento
        TRACKING_MIRRORING,

        // API
        TRACKING_API,

        // Checklist
        TRACKING_CHECKLIST,

        // Manutenção - Implemento
        TRACKING_MANAGE_IMPLEMENT,

        // Manutenção - Dispositivo
        TRACKING_MANAGE_DEVICE,
        TRACKING_MANAGE_DEVICE_COMPANY,
        TRACKING_MANAGE_DEVICE_DETAILS,
        TRACKING_MANAGE_DEVICE_ADD,
        TRACKING_MANAGE_DEVICE_ONLYHOURMETER_SETTINGS,

        // Manutenção - Agrupamento de dispositivos
        TRACKING_MANAGE_DEVICE_GROUP,

        // Manutenção - Política de dirigibilidade
        TRACKING_MANAGE_FLEET_POLICY,

        // Manutenção - Monitorista
        TRACKING_MANAGE_DRIVER,

        // Manutenção - Passageiro
        TRACKING_MANAGE_PASSENGER,

        // Configuração App - Agrupamento de monitorista
        TRACKING_MANAGE_DRIVER_GROUP,
 
        // Manutenção - Pneu
        TRACKING_MANAGE_TYRE,
 

        // Manutenção - Filial
        TRACKING_MANAGE_BRANCH,
 

        // Manutenção - Gerenciador
        TRACKING_MANAGE_MANAGEMENT,
 

        // Manutenção - Locador
        TRACKING_MANAGE_PROVIDER,
 

        // Manutenção - Feriados
        TRACKING_MANAGE_HOLIDAY,
 

        // Manutenção - Despesas
        TRACKING_MANAGE_EXPENSE,
 

        // Manutenção - Multas
        TRACKING_MANAGE_TRAFFIC_FINE,
 

        // Manutenção - Sinistros
        TRACKING_MANAGE_CLAIM,
 

        // Manutenção - Usuários de acesso
        TRACKING_MANAGE_USER,

        // Manutenção - Clientes filho
        TRACKING_MANAGE_USER_CLIENTS,
 

        // Manutenção - Configurações
        TRACKING_MANAGE_SETTINGS,
 

        // Manutenção - Comandos
        TRACKING_MANAGE_COMMANDS,
 

        // Manutenção - Carona
        TRACKING_MANAGE_CAR_SHARING,

        // Pagamentos
        TRACKING_PAYMENTS,
 

        // SMS
        TRACKING_SMS,

        // Helpdesk
        TRACKING_HELPDESK,

        // Macro
        TRACKING_REPORT_MACRO,

        // Monitri Ip
        TRACKING_MONITRIIP,

        // Manutenção
        TRACKING_MAINTENANCE,

        // Plano de Manutenção
        TRACKING_MAINTENANCE_PLAN,

        // Edição da Revisão
        TRACKING_MAINTENANCE_PERMISSIONTOFINALIZE,

        // Alteração do tipo da Revisão
        TRACKING_MAINTENANCE_PERMISSIONTOALTERTYPE,

        // Relatórios ─ Automático
        TRACKING_REPORT_AUTOMATIC,

        // Relatórios ─ Exportar
        TRACKING_REPORT_EXPORT,

        // Despesas de Motorista
        TRACKING_MANAGE_DRIVER_EXPENSE,
        TRACKING_MANAGE_DRIVER_EXPENSE_TYPE,

        // Tempo em trânsito
        TRACKING_TRANSIT_TIME,
        TRACKING_READ_ONLY_TRANSIT_TIME,

        // Prescrição
        TRACKING_PRESCRIPTION,

        // Dimensionamento da frota
        TRACKING_SIZING_FLEET,

        // Clima Tempo
        TRACKING_WEATHER,

        // Solimap
        TRACKING_SOLIMAP,

        // Espaço de trabalho
        TRACKING_WORKSPACE,

        // Indicadores
        TRACKING_KPI,

        // Pulverização
        TRACKING_PRODUCTSPRAYER,

        // Agrupamento de plantações
        TRACKING_CULTURES,

        // Código de Falhas
        TRACKING_ERROR_CODE,

        // Macrolizador
        TRACKING_DEVICE_MACRO,

        // Editar macrolizador
        TRACKING_DEVICE_MACRO_EDIT,

        // Ordem de Serviço
        TRACKING_SERVICE_ORDER,

        // Consultar Mensalidade
        TRACKING_MANAGE_MEMBERSHIP,

        // Controle do Comboio
        TRACKING_CONVOY_CONTROL,

        // Gestor do Comboio
        TRACKING_CONVOY_MANAGER,

        // Coordenador do Comboio
        TRACKING_CONVOY_COORDINATOR,

        // Baixar Fatura/Recibo
        TRACKING_DOWNLOAD_BILL,

        // Restrições
        RESTRICTIONS,
        RESTRICTIONS_MANAGE_DEVICE,
        RESTRICTIONS_LEADTIME,
        RESTRINCTIONS_MANAGE_EXPENSE,

        // Manutenção - Aprovar/Rejeitar
        TRACKING_MAINTENANCE_APPROVEORREJECT,

        /// <summary>
        /// These were appended last to keep the earlier values unchanged.
        /// </summary>
        TRACKING_MANAGE_STOCK,
        RESTRINCTIONS_EDIT_CATEGORY_EXPENSE,
        RESTRINCTIONS_EDIT_EXPENSE_UNDER_ANALYSIS,
    }


    /// <summary>
    /// Macro codes tied to the start of each journey event. Only odd values are used.
    /// </summary>
    public enum JourneyToMacro
    {
       START_MEAL =3,
       START_REST = 5,
       START_WAIT = 7,
       START_SHUNT = 9
    }

}
