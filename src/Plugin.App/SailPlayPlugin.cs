/*
 * Plugin entry point. The constructor builds an Autofac container in which the plugin's services
 * are registered as singletons and the host's services are registered as externally owned. It
 * authenticates once by PIN to get the credentials injected into order services, and it creates
 * the SailPlay client from the first account in the cached plugin configuration. Types marked with
 * PrecreationAttribute are registered, then resolved eagerly after the container is published to
 * PluginContext. Nomenclature is then sent in the background, WPF view lookups are registered in
 * Splat, and Dispose tears the container down.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Autofac.Features.ResolveAnything;
using Clients.SailPlay;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Interfaces;
using Plugin.App.Models.Configs;
using Plugin.App.Services;
using Plugin.App.Services.SailPlay;
using Plugin.App.Wpf.ViewModels.Loyalty;
using Plugin.App.Wpf.Views.Loyalty;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Resto.Front.Api;
using Serilog;
using Splat;

namespace Plugin.App
{
    /// <summary>
    /// Плагин SailPlay, который создаёт iiko Front: собирает контейнер и создаёт обработчики и воркеры
    /// </summary>
    public sealed class SailPlayPlugin : IFrontPlugin
    {
        private readonly IContainer _container;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="operationService">Объект, предоставляющий API для выполнения различных операций в ресторане.</param>
        /// <param name="notificationService">Сервис уведомлений</param>
        /// <param name="integrationService">Сервис интеграции плагина</param>
        public SailPlayPlugin(IOperationService operationService, INotificationService notificationService, IPluginIntegrationService integrationService)
        {
            // Created before the container because its PIN is needed for authentication below; the
            // same instance is registered afterwards.
            var constants = new GeneralConstantsService();
            // Writes one file per day under the logs folder of the configs directory; shared lets
            // other processes write to the same file.
            var logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(integrationService.GetConfigsDirectoryPath(), "logs", "sailplay-.log"), rollingInterval: RollingInterval.Day, shared: true)
                .CreateLogger();

            var builder = new ContainerBuilder();
            // ExternallyOwned keeps Autofac from disposing host objects when Dispose disposes the
            // container.
            builder.RegisterInstance(operationService).ExternallyOwned();
            builder.RegisterInstance(notificationService).ExternallyOwned();
            builder.RegisterInstance(integrationService).ExternallyOwned();
            // Credentials are obtained once at startup and the same instance goes to every
            // component that asks for them.
            builder.RegisterInstance(operationService.AuthenticateByPin(constants.IikoUserPin)).ExternallyOwned();
            builder.RegisterInstance(constants).As<IGeneralConstantsService>();
            builder.RegisterInstance(logger).As<ILogger>();
            // This cache is where BaseConfigurationService keeps the loaded configuration.
            builder.RegisterInstance(new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())))).As<IAppCache>();
            builder.RegisterType<SailPlayPluginConfigurationService>().As<BaseConfigurationService<SailPlayPluginConfig>>().SingleInstance();
            // The factory runs on first resolve, so the configuration is read then, not at
            // registration. The singleton client keeps the account captured at that moment even if
            // the configuration is saved later. AsSelf serves consumers that ask for
            // SailPlayClient directly.
            builder.Register(c => new SailPlayClient(c.Resolve<BaseConfigurationService<SailPlayPluginConfig>>().Get().FirstSailPlayAccount))
                .AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<SailPlayUserService>().As<ISailPlayUserService>().SingleInstance();
            builder.RegisterType<OrderUserService>().As<IOrderUserService>().SingleInstance();
            builder.RegisterType<LoyaltySailPlayService>().As<ILoyaltySailPlayService>().SingleInstance();
            builder.RegisterType<OrderPaymentService>().As<IOrderPaymentService>().SingleInstance();
            builder.RegisterType<OrderProductCommentService>().As<IOrderProductCommentService>().SingleInstance();
            builder.RegisterType<ProductService>().As<IProductService>().SingleInstance();
            builder.RegisterType<SailPlayBasketService>().As<ISailPlayBasketService>().SingleInstance();
            builder.RegisterType<SailPlayAttributesService>().As<ISailPlayAttributesService>().SingleInstance();
            builder.RegisterType<ValidateService>().As<IValidateService>().SingleInstance();
            builder.RegisterType<ViewService>().As<IViewService>().SingleInstance();
            builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            // Any unregistered concrete type whose name ends in ViewModel resolves on demand, so
            // DialogService can resolve view models without explicit registration; these are not
            // singletons.
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(type => type.Name.EndsWith("ViewModel")));

            // Only types that loaded are scanned, because GetLoadableTypes drops the ones that
            // failed.
            var precreationTypes = GetLoadableTypes().Where(type => type.GetCustomAttribute<PrecreationAttribute>() != null).ToList();
            precreationTypes.ForEach(type => builder.RegisterType(type).SingleInstance());

            _container = builder.Build();
            // The container is published before precreation, so anything those constructors read
            // from PluginContext.Container is already set.
            PluginContext.Container = _container;
            // Resolving each type once creates its singleton now rather than on first use.
            precreationTypes.ForEach(type => _container.Resolve(type));

            // Runs on a pool thread so startup does not wait for the network; SendNomenclature
            // logs errors instead of rethrowing because nothing observes the task.
            Task.Run(() => SendNomenclature(logger));
            // Called after Build because it resolves the configuration service from the container.
            RegisterViews();
            logger.Information("Plugin {Version} started", GeneralConstantsService.Version);
        }

        private void SendNomenclature(ILogger logger)
        {
            try
            {
                _container.Resolve<ISailPlayBasketService>().SendNomenclature();
                logger.Information("Nomenclature sent");
            }
            catch (Exception exception)
            {
                logger.Error(exception, "Nomenclature was not sent: {ErrorMessage}", exception.Message);
            }
        }

        /// <summary>
        /// Регистрирует в Splat то, что нужно представлениям WPF; сами представления создаются, только когда их просят
        /// </summary>
        private void RegisterViews()
        {
            var config = _container.Resolve<BaseConfigurationService<SailPlayPluginConfig>>();
            // SimpleResourceService is created on first request and captures this configuration
            // service.
            Locator.CurrentMutable.RegisterLazySingleton(() => new SimpleResourceService(config), typeof(ResourceService));
            // Each lookup creates a new TagsView; TagsViewModel is the only view model mapped to a
            // view here.
            Locator.CurrentMutable.Register(() => new TagsView(), typeof(IViewFor<TagsViewModel>));
        }

        /// <summary>
        /// Типы сборки плагина, которые удалось загрузить (без WPF загружаются не все)
        /// </summary>
        private static Type[] GetLoadableTypes()
        {
            try
            {
                return typeof(SailPlayPlugin).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // When some types fail to load, their slots in Types are null; those are dropped
                // and the rest are used.
                return exception.Types.Where(type => type != null).ToArray();
            }
        }

        public void Dispose()
        {
            // Disposes the components the container owns; host services survive because they were
            // registered as externally owned.
            _container.Dispose();
        }
    }
}
