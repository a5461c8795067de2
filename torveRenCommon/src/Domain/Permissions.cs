/*
 * Holds the application's fixed permission catalogs as static lists, plus a helper that derives
 * the set of permissions a sub-user may hold. Each catalog entry is a Permission pairing a group
 * label, an EnumPermission value and a Portuguese description. The catalogs are Tracking,
 * AgriculturalUsersRights, AgriculturalNorvelixUsersRights and Erp, and each one is passed through
 * CheckUniqueness while the static fields initialize. A repeated Type in any of them throws during
 * type initialization, so the first access to Permissions fails with a TypeInitializationException
 * and the class cannot be used at all. DefaultPermissions is a bare enum list that is not checked.
 * GetAllSubUserPermission reads Tracking after initialization has finished and builds its result
 * from the group labels.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Domain;

public static class Permissions
{
    /// <summary>
    /// Builds a new list on every call, so callers may add to or remove from the result without
    /// touching Tracking. It keeps the Type of each Tracking entry, in table order, whose Group is
    /// not "Restrições", and then appends TRACKING_MASTER. With the current table, the 82 Tracking
    /// entries lose the five "Restrições" entries, and adding TRACKING_MASTER gives 78 values.
    /// </summary>
    public static List<EnumPermission> GetAllSubUserPermission()
    {
        // The != test on strings is an exact ordinal comparison, so accents and case must match
        // the group label character for character. A group written as "Restricoes" or "restrições"
        // would not be filtered out. An entry whose Group is null also passes the filter and is
        // kept.
        var subOptions = Tracking.Where(x => x.Group != "Restrições").Select(x => x.Type).ToList();
        // TRACKING_MASTER is not an entry of Tracking, so appending it here cannot produce a
        // repeated value. It always ends up as the last element of the result.
        subOptions.Add(EnumPermission.TRACKING_MASTER);

        return subOptions;
    }

    /// <summary>
    /// A private extension method used only to close each catalog initializer, so a list can be
    /// built and checked in one expression. It groups the entries by Type using the enum's default
    /// equality and throws a plain Exception if any group has more than one entry. Group and
    /// Description are not compared: two entries with the same Type under different groups still
    /// throw, and two entries with different Types but the same description are accepted. An empty
    /// list passes. Each list is checked on its own, so the same enum value may appear in two
    /// different catalogs.
    /// </summary>
    private static List<Permission> CheckUniqueness(this List<Permission> list)
    {
        // For example, adding a second TRACKING_DASHBOARD entry under "Relatórios" would create a
        // TRACKING_DASHBOARD group with a count of 2. Any() would then be true and the throw would
        // fire inside the static initializer.
        if(list.GroupBy(x => x.Type).Any(x => x.Count() > 1))
            throw new Exception("Permissions - CheckUniqueness: there are some equals type.");

        // Returns the same list instance it was given rather than a copy, so the field holds
        // exactly the list that was checked.
        return list;
    }

    /// <summary>
    /// The full tracking catalog and the source for GetAllSubUserPermission. The group strings are
    /// display labels and also act as filter keys: renaming or moving an entry into or out of
    /// "Restrições" changes which values sub-users can receive. readonly fixes only the field
    /// reference, not the contents. Entries added to this list at runtime are not re-checked for
    /// uniqueness, because CheckUniqueness runs only once, during initialization.
    /// </summary>
    public static readonly List<Permission> Tracking = new List<Permission>
    { 
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_DEVICE_COMPANY, "Administrar máquinas"),
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_DEVICE_ADD, "Administrar máquinas - detalhes"),
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_DEVICE_DETAILS, "Administrar máquinas - conectividade"),
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_USER_CLIENTS, "Administrar clientes"),
        new Permission("Dashboard", EnumPermission.TRACKING_DASHBOARD, "Visualizar dashboard"),
        new Permission("Localizar", EnumPermission.TRACKING_LOCATE, "Visualizar monitoramento em tempo real"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_POSITIONS, "Consultar relatórios de posições"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_USAGE, "Consultar relatórios de utilização"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_CONTROL_AREA, "Consultar relatórios de áreas de controle"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_SENSORS, "Consultar relatório de sensores"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_DRIVER, "Consultar relatórios de motoristas"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_PASSENGER, "Consultar relatórios de passageiros"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_MACRO, "Consultar relatórios de macros"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_SCHEDULE, "Agendamento de relatórios"),
        new Permission("Relatórios", EnumPermission.TRACKING_ERROR_CODE, "Consultar relatórios de alertas de máquina"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_PRODUCTIVITY, "Consultar relatórios de telemetria de produtividade"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_CONSUMPTION, "Consultar relatórios de telemetria de consumo"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_USAGE, "Consultar relatórios de telemetria de utilização"),
        new Permission("Telemetria", EnumPermission.TRACKING_KPI, "Consultar KPI de telemetria"),
        new Permission("Mensagens", EnumPermission.TRACKING_MESSAGES, "Visualizar mensagens"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA_VIEW, "Visualizar áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_WORKSPACE, "Visualizar/editar áreas de trabalho"),
        new Permission("Ferramentas", EnumPermission.TRACKING_AREATYPE, "Visualizar/editar o tipo de área"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA, "Visualizar/alterar áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA_SCHEDULE, "Consultar/alterar programação de visitas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PLAN, "Consultar/alterar planos de manutenção"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE, "Consultar/alterar manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOFINALIZE, "Finalizar manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOALTERTYPE, "Permissão para alterar tipos de manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_EXPENSE, "Consultar/alterar despesas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_TRAFFIC_FINE, "Consultar/alterar multas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_CLAIM, "Consultar/alterar sinistros"),
        new Permission("Ferramentas", EnumPermission.TRACKING_TRANSIT_TIME, "Acessar LeadTime"),
        new Permission("Ferramentas", EnumPermission.TRACKING_REPORT_AUTOMATIC, "Consultar/alterar relatório automático"),
        new Permission("Ferramentas", EnumPermission.TRACKING_REPORT_EXPORT, "Consultar/exportar relatório"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_TYRE, "Consultar/alterar pneus"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_STOCK, "Consultar/alterar controle de estoque"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_VIEW_LIST, "Monitorar alertas dos veículos"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_DEVICE, "Consultar/alterar alertas de veículos"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_CONTROL_AREA, "Consultar/alterar alertas de áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MONITRIIP, "Consultar/alterar monitriip"),
        new Permission("Ferramentas", EnumPermission.TRACKING_PASSBOOK, "Consultar/alterar caderneta"),
        new Permission("Ferramentas", EnumPermission.TRACKING_API, "Consultar dados de API"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_DRIVER_EXPENSE, "Consultar/alterar controle de diária"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_DRIVER_EXPENSE_TYPE, "Consultar/alterar tipos de diária"),
        new Permission("Ferramentas", EnumPermission.TRACKING_WEATHER, "Consultar/alterar estações metereológicas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_PRESCRIPTION, "Consultar/alterar prescrições"),
        new Permission("Ferramentas", EnumPermission.TRACKING_SOLIMAP, "Consultar/alterar Mapas de Solo"),
        new Permission("Ferramentas", EnumPermission.TRACKING_SIZING_FLEET, "Dimensionamento de frota colheita de cana"),
        new Permission("Ferramentas", EnumPermission.TRACKING_DEVICE_MACRO, "Listagem de lançamentos de macros"),
        new Permission("Ferramentas", EnumPermission.TRACKING_DEVICE_MACRO_EDIT, "Incluir e alterar lançamentos de macros"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CHECKLIST, "Consultar/alterar checklist"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_CAR_SHARING, "Consultar/alterar carsharing"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_APPROVEORREJECT, "Aprovar/Rejeitar manutenções"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_IMPLEMENT, "Consultar/alterar dados dos implementos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE, "Consultar/alterar dados dos veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE_ONLYHOURMETER_SETTINGS, "alterar somente hodômetro dos veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE_GROUP, "Consultar/alterar grupos de veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_FLEET_POLICY, "Consultar/alterar políticas de frota"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DRIVER, "Consultar/alterar motoristas"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_PASSENGER, "Consultar/alterar passageiros"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DRIVER_GROUP, "Consultar/alterar grupos de motoristas"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_BRANCH, "Consultar/alterar empresas"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_PROVIDER, "Consultar/alterar fornecedores"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_MANAGEMENT, "Consultar/alterar gerência"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_HOLIDAY, "Consultar/alterar feriados"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_USER, "Consultar/alterar usuários"),
        new Permission("Gerenciar", EnumPermission.TRACKING_SERVICE_ORDER, "Consultar ordem de serviço"),
        new Permission("Gerenciar", EnumPermission.TRACKING_CONVOY_CONTROL, "Consultar/Alterar caminhão comboio"),
        new Permission("Gerenciar", EnumPermission.TRACKING_CONVOY_MANAGER, "Aprovar/Rejeitar comboio como gerente"),
        new Permission("Gerenciar", EnumPermission.TRACKING_CONVOY_COORDINATOR, "Aprovar/Rejeitar comboio como gestor"),
        new Permission("Gerenciar", EnumPermission.TRACKING_DOWNLOAD_BILL, "Visualizar/Baixar faturas"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_SETTINGS, "Alterar configurações"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_COMMANDS, "Enviar comandos"),
        new Permission("Cobrança", EnumPermission.TRACKING_PAYMENTS, "Consultar cobranças/pagamentos"),
        new Permission("SMS", EnumPermission.TRACKING_SMS, "Consultar saldo de SMS"),
        new Permission("Helpdesk", EnumPermission.TRACKING_HELPDESK, "Consultar canal de ajuda"),
        new Permission("Restrições", EnumPermission.RESTRICTIONS_MANAGE_DEVICE, "Somente visualizar veículos"),
        new Permission("Restrições", EnumPermission.RESTRICTIONS_LEADTIME, "Somente visualizar LeadTime"),
        new Permission("Restrições", EnumPermission.RESTRINCTIONS_MANAGE_EXPENSE, "Somente visualizar despesas"),
        new Permission("Restrições", EnumPermission.RESTRINCTIONS_EDIT_CATEGORY_EXPENSE, "Edita/Adicionar categorias da despesa"),
        new Permission("Restrições", EnumPermission.RESTRINCTIONS_EDIT_EXPENSE_UNDER_ANALYSIS, "Edita/Visualiza despesas em análise"),
        }.CheckUniqueness();

    /// <summary>
    /// A separate catalog that builds its own Permission instances instead of reusing the ones in
    /// Tracking. Editing a description or group in Tracking therefore does not change it here; the
    /// same edit must be repeated in this list. It is a subset of the tracking entries plus
    /// TRACKING_MANAGE_MEMBERSHIP, which does not appear in Tracking. As a result, that value can
    /// never come out of GetAllSubUserPermission.
    /// </summary>
    public static readonly List<Permission> AgriculturalUsersRights = new List<Permission>
    {
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_DEVICE_COMPANY, "Administrar máquinas"),
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_DEVICE_ADD, "Administrar máquinas - detalhes"),
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_DEVICE_DETAILS, "Administrar máquinas - conectividade"),
        new Permission("Administração", EnumPermission.TRACKING_MANAGE_USER_CLIENTS, "Administrar clientes"),
        new Permission("Dashboard", EnumPermission.TRACKING_DASHBOARD, "Visualizar dashboard"),
        new Permission("Localizar", EnumPermission.TRACKING_LOCATE, "Visualizar monitoramento em tempo real"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_POSITIONS, "Consultar relatórios de posições"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_USAGE, "Consultar relatórios de utilização"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_CONTROL_AREA, "Consultar relatórios de áreas de controle"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_MACRO, "Consultar relatórios de macros"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_SCHEDULE, "Agendamento de relatórios"),
        new Permission("Relatórios", EnumPermission.TRACKING_ERROR_CODE, "Consultar relatórios de alertas de máquina"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_PRODUCTIVITY, "Consultar relatórios de telemetria de produtividade"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_CONSUMPTION, "Consultar relatórios de telemetria de consumo"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_USAGE, "Consultar relatórios de telemetria de utilização"),
        new Permission("Telemetria", EnumPermission.TRACKING_KPI, "Consultar KPI de telemetria"),
        new Permission("Mensagens", EnumPermission.TRACKING_MESSAGES, "Visualizar mensagens"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA_VIEW, "Visualizar áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_WORKSPACE, "Visualizar/editar áreas de trabalho"),
        new Permission("Ferramentas", EnumPermission.TRACKING_AREATYPE, "Visualizar/editar o tipo de área"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA, "Visualizar/alterar áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PLAN, "Consultar/alterar planos de manutenção"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE, "Consultar/alterar manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOFINALIZE, "Finalizar manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOALTERTYPE, "Permissão para alterar tipos de manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_EXPENSE, "Consultar/alterar despesas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_REPORT_AUTOMATIC, "Consultar/alterar relatório automático"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_VIEW_LIST, "Monitorar alertas dos veículos"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_DEVICE, "Consultar/alterar alertas de veículos"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_CONTROL_AREA, "Consultar/alterar alertas de áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_API, "Consultar dados de API"),
        new Permission("Ferramentas", EnumPermission.TRACKING_WEATHER, "Consultar/alterar estações metereológicas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_PRESCRIPTION, "Consultar/alterar prescrições"),
        new Permission("Ferramentas", EnumPermission.TRACKING_SOLIMAP, "Consultar/alterar Mapas de Solo"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CHECKLIST, "Consultar/alterar checklist"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_IMPLEMENT, "Consultar/alterar dados dos implementos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE, "Consultar/alterar dados dos veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE_GROUP, "Consultar/alterar grupos de veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_BRANCH, "Consultar/alterar empresas"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_USER, "Consultar/alterar usuários"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_SETTINGS, "Alterar configurações"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_MEMBERSHIP, "Gerenciar Adesão"),
        }.CheckUniqueness();

    /// <summary>
    /// Has the same entries, in the same order, as AgriculturalUsersRights, except for the four
    /// "Administração" entries: it starts at TRACKING_DASHBOARD. The two lists are independent
    /// objects, so a change to one is not reflected in the other.
    /// </summary>
    public static readonly List<Permission> AgriculturalNorvelixUsersRights = new List<Permission>
    {
        new Permission("Dashboard", EnumPermission.TRACKING_DASHBOARD, "Visualizar dashboard"),
        new Permission("Localizar", EnumPermission.TRACKING_LOCATE, "Visualizar monitoramento em tempo real"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_POSITIONS, "Consultar relatórios de posições"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_USAGE, "Consultar relatórios de utilização"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_CONTROL_AREA, "Consultar relatórios de áreas de controle"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_MACRO, "Consultar relatórios de macros"),
        new Permission("Relatórios", EnumPermission.TRACKING_REPORT_SCHEDULE, "Agendamento de relatórios"),
        new Permission("Relatórios", EnumPermission.TRACKING_ERROR_CODE, "Consultar relatórios de alertas de máquina"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_PRODUCTIVITY, "Consultar relatórios de telemetria de produtividade"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_CONSUMPTION, "Consultar relatórios de telemetria de consumo"),
        new Permission("Telemetria", EnumPermission.TRACKING_TELEMETRY_USAGE, "Consultar relatórios de telemetria de utilização"),
        new Permission("Telemetria", EnumPermission.TRACKING_KPI, "Consultar KPI de telemetria"),
        new Permission("Mensagens", EnumPermission.TRACKING_MESSAGES, "Visualizar mensagens"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA_VIEW, "Visualizar áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_WORKSPACE, "Visualizar/editar áreas de trabalho"),
        new Permission("Ferramentas", EnumPermission.TRACKING_AREATYPE, "Visualizar/editar o tipo de área"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CONTROL_AREA, "Visualizar/alterar áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PLAN, "Consultar/alterar planos de manutenção"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE, "Consultar/alterar manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOFINALIZE, "Finalizar manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOALTERTYPE, "Permissão para alterar tipos de manutenções preventivas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_MANAGE_EXPENSE, "Consultar/alterar despesas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_REPORT_AUTOMATIC, "Consultar/alterar relatório automático"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_VIEW_LIST, "Monitorar alertas dos veículos"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_DEVICE, "Consultar/alterar alertas de veículos"),
        new Permission("Ferramentas", EnumPermission.TRACKING_ALERT_CONTROL_AREA, "Consultar/alterar alertas de áreas de controle"),
        new Permission("Ferramentas", EnumPermission.TRACKING_API, "Consultar dados de API"),
        new Permission("Ferramentas", EnumPermission.TRACKING_WEATHER, "Consultar/alterar estações metereológicas"),
        new Permission("Ferramentas", EnumPermission.TRACKING_PRESCRIPTION, "Consultar/alterar prescrições"),
        new Permission("Ferramentas", EnumPermission.TRACKING_SOLIMAP, "Consultar/alterar Mapas de Solo"),
        new Permission("Ferramentas", EnumPermission.TRACKING_CHECKLIST, "Consultar/alterar checklist"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_IMPLEMENT, "Consultar/alterar dados dos implementos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE, "Consultar/alterar dados dos veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_DEVICE_GROUP, "Consultar/alterar grupos de veículos"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_BRANCH, "Consultar/alterar empresas"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_USER, "Consultar/alterar usuários"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_SETTINGS, "Alterar configurações"),
        new Permission("Gerenciar", EnumPermission.TRACKING_MANAGE_MEMBERSHIP, "Gerenciar Adesão"),
        }.CheckUniqueness();

    /// <summary>
    /// A flat list of enum values with no group or description, and it is not passed through
    /// CheckUniqueness. Values may therefore appear more than once, and the list length is not the
    /// same as the number of distinct permissions. It also holds values that have no entry in any
    /// Permission catalog in this class, such as ALL, ADMINISTRATOR and TRACKING_PRODUCTSPRAYER. It
    /// cannot be rebuilt from Tracking and must be kept by hand.
    /// </summary>
    public static readonly List<EnumPermission> DefaultPermissions = new List<EnumPermission> { 
        EnumPermission.TRACKING_REPORT_POSITIONS,
        EnumPermission.TRACKING_REPORT_USAGE,
        EnumPermission.TRACKING_REPORT_CONTROL_AREA,
        EnumPermission.TRACKING_REPORT_SENSORS,
        EnumPermission.TRACKING_REPORT_DRIVER,
        EnumPermission.TRACKING_REPORT_PASSENGER,
        EnumPermission.TRACKING_REPORT_MACRO,
        EnumPermission.TRACKING_REPORT_SCHEDULE,
        EnumPermission.TRACKING_DASHBOARD,
        EnumPermission.TRACKING_MANAGE_DEVICE,
        EnumPermission.TRACKING_MANAGE_USER,
        EnumPermission.ALL,
        EnumPermission.TRACKING_MANAGE_DEVICE_GROUP,
        EnumPermission.TRACKING_WEATHER,
        EnumPermission.TRACKING_CONTROL_AREA,
        EnumPermission.TRACKING_SIZING_FLEET,
        EnumPermission.TRACKING_DEVICE_MACRO,
        EnumPermission.TRACKING_DEVICE_MACRO_EDIT,
        EnumPermission.TRACKING_MAINTENANCE,
        EnumPermission.TRACKING_MAINTENANCE_PLAN,
        EnumPermission.TRACKING_MAINTENANCE_APPROVEORREJECT,
        EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOALTERTYPE,
        EnumPermission.TRACKING_MAINTENANCE_PERMISSIONTOFINALIZE,
        EnumPermission.ADMINISTRATOR,
        EnumPermission.TRACKING_ALERT_DEVICE,
        EnumPermission.TRACKING_API,
        EnumPermission.TRACKING_MANAGE_DRIVER,
        EnumPermission.TRACKING_MANAGE_BRANCH,
        EnumPermission.TRACKING_PRODUCTSPRAYER,
        EnumPermission.TRACKING_MANAGE_USER,
        EnumPermission.TRACKING_MANAGE_SETTINGS,
        EnumPermission.TRACKING_PAYMENTS,
        EnumPermission.TRACKING_HELPDESK,
        EnumPermission.TRACKING_LOCATE
    };

    /// <summary>
    /// The ERP catalog, with its own group labels, checked for repeated Types independently of the
    /// tracking lists. Every value it uses carries the ERP_ prefix, and none of its entries is
    /// consulted by GetAllSubUserPermission.
    /// </summary>
    public static readonly List<Permission> Erp = new List<Permission>{
        new Permission("Estoque", EnumPermission.ERP_ALL, "Visualizar index"),
        new Permission("Estoque", EnumPermission.ERP_STOCK, "Visualizar estoque"),
        new Permission("Estoque", EnumPermission.ERP_ADD_STOCK, "Adicionar"),
        new Permission("Estoque", EnumPermission.ERP_EDIT_STOCK, "Editar"),
        new Permission("Estoque", EnumPermission.ERP_MOVE_STOCK, "Mover produto"),
        new Permission("Estoque", EnumPermission.ERP_DISCARD_STOCK, "Descartar produto"),
        new Permission("Estoque", EnumPermission.ERP_UNINSTALL_STOCK, "Desinstalar estoque"),
        new Permission("Cadastros", EnumPermission.ERP_MY_USER, "Ver meus usuários"),
        new Permission("Cadastros", EnumPermission.ERP_EDIT_USER, "Cadastrar/editar usuário"),
        new Permission("Cadastros", EnumPermission.ERP_EDIT_USER_SAAS, "Editar configuração de SaaS/Multas"),
        new Permission("Cadastros", EnumPermission.ERP_EDIT_DEVICE, "Cadastrar/editar rastreador"),
        new Permission("Cadastros", EnumPermission.ERP_EDIT_BILL, "Cadastrar/editar faturas"),
        new Permission("Sistema", EnumPermission.ERP_CONTRACT, "Consultar contratos"),
        new Permission("Sistema", EnumPermission.ERP_CONTRACT_DETAIL, "Ver detalhes de todos contratos"),
        new Permission("Sistema", EnumPermission.ERP_COMMERCIAL, "Consultar comercial"),
        new Permission("Sistema", EnumPermission.ERP_ORDER_SERVICE, "Consultar ordens de serviço"),
        new Permission("Sistema", EnumPermission.ERP_INSTALLERS, "Consultar instaladores"),
        new Permission("Sistema", EnumPermission.ERP_ACTIVITY, "Consultar/editar atividade"),
        new Permission("Sistema", EnumPermission.ERP_PRODUCTS, "Consultar/editar produtos"),
        new Permission("Sistema", EnumPermission.ERP_SIMCARD_CONTROL, "Alterar/movimentar status dos simcards"),
        new Permission("Sistema", EnumPermission.ERP_ARCHIVE_TERMS, "Arquivar contratos"),
        new Permission("Sistema", EnumPermission.ERP_FINISH_TEST, "Finalizar teste sem os requisitos minimos"),
        new Permission("Sistema", EnumPermission.ERP_CANCEL_TEST, "Cancelar teste iniciado"),
        new Permission("Sistema", EnumPermission.ERP_ACCESS_VIDEO, "Acessar vídeo"),
        new Permission("Sistema", EnumPermission.ERP_OPERATIONAL_INFORMATION, "Acessar informações operacionais"),
        new Permission("Financeiro", EnumPermission.ERP_INCOMING, "Consultar contrato e faturamento"),
        new Permission("Financeiro", EnumPermission.ERP_DEVICES_LIST, "Consultar lista de rastreadores"),
        new Permission("Financeiro", EnumPermission.ERP_MOVE_PLAN, "Mover plano"),
        new Permission("Financeiro", EnumPermission.ERP_DELETE_PLAN, "Deletar plano"),
        new Permission("Financeiro", EnumPermission.ERP_EDIT_VALUE, "Editar valores padrão do contrato"),
        new Permission("Diagnósticos", EnumPermission.ERP_DEVICE_DIAGNOSTIC, "Consultar diagnóstico de rastreadores"),
        new Permission("Diagnósticos", EnumPermission.ERP_SERVER, "Consultar servidores"),
        new Permission("Diagnósticos", EnumPermission.ERP_ERROR, "Consultar/deletar lista de erros"),
        new Permission("Diagnósticos", EnumPermission.ERP_HELP, "Consultar canal de ajuda"),
        new Permission("Diagnósticos", EnumPermission.ERP_BLOCK_UNBLOCK_USER, "Bloquear/Desbloquear clientes"),
        }.CheckUniqueness();
}

/// <summary>
/// A mutable record of one permission. The only constructor takes all three values, and every
/// property has a public setter. Code holding an entry from one of the static catalogs can
/// therefore change its Type, Group or Description afterwards, and every later reader of that
/// catalog sees the change.
/// </summary>
public class Permission
{
    /// <summary>
    /// Stores the arguments as given, with no validation. A null or empty group or description is
    /// kept as it is, and a null group is later treated as not being "Restrições" by
    /// GetAllSubUserPermission.
    /// </summary>
    public Permission(string group, EnumPermission type, string description)
    {
        Type = type;
        Group = group;
        Description = description;
    }

    /// <summary>
    /// The attribute makes the MongoDB driver store the enum as its 32-bit integer value rather
    /// than its name. Renaming an EnumPermission member leaves stored documents readable, but
    /// changing a member's numeric value makes existing documents map to a different permission.
    /// </summary>
    [BsonRepresentation(BsonType.Int32)]
    public EnumPermission Type { get; set; }
    /// <summary>
    /// The label used to group entries for display. GetAllSubUserPermission also compares it by
    /// exact match against "Restrições".
    /// </summary>
    public string Group { get; set; }
    /// <summary>
    /// Display text only; no code in this class reads it.
    /// </summary>
    public string Description { get; set; }
}
