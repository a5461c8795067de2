/*
 * Reads a JSON secret from AWS Secrets Manager, turns it into NorvelixCoreOptions and applies it
 * through NorvelixCoreConfiguration.Configure. LoadAsync validates the request options, obtains a
 * client, fetches the value, takes its text from the string or binary payload, and deserializes
 * either a named section or the whole object. NorvelixCoreSecretsManagerOptions carries the secret
 * id, region, section name and an optional caller-owned client.
 */
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;
using Amazon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace _torveRen.Common.Configuration;

public static class NorvelixCoreSecretsManagerLoader
{
    public static async Task<NorvelixCoreOptions> LoadAsync(
        NorvelixCoreSecretsManagerOptions options,
        CancellationToken cancellationToken = default)
    {
        if (options == null)
            throw new ArgumentNullException(nameof(options));

        options.Validate();

        var client = options.Client ?? CreateClient(options.Region);
        // A client supplied by the caller is used as is and left open; only a client created here
        // is disposed in the finally block.
        var disposeClient = options.Client == null;

        try
        {
            var response = await client.GetSecretValueAsync(new GetSecretValueRequest
            {
                SecretId = options.SecretId,
            }, cancellationToken);

            var secretContent = GetSecretContent(response);
            var norvelixOptions = Deserialize(secretContent, options.SectionName);

            NorvelixCoreConfiguration.Configure(norvelixOptions);
            return norvelixOptions;
        }
        finally
        {
            if (disposeClient)
                client.Dispose();
        }
    }

    private static IAmazonSecretsManager CreateClient(string? region)
    {
        if (string.IsNullOrWhiteSpace(region))
            return new AmazonSecretsManagerClient();

        // Region must be an AWS system name such as "us-east-1".
        return new AmazonSecretsManagerClient(RegionEndpoint.GetBySystemName(region));
    }

    private static string GetSecretContent(GetSecretValueResponse response)
    {
        // Text secrets take priority; a whitespace-only SecretString falls through to the binary
        // payload.
        if (!string.IsNullOrWhiteSpace(response.SecretString))
            return response.SecretString;

        if (response.SecretBinary == null)
            throw new InvalidOperationException("AWS Secrets Manager returned an empty secret.");

        // The bytes are copied out and read as UTF-8, and the stream is disposed when the method
        // returns.
        using var secretStream = response.SecretBinary;
        return System.Text.Encoding.UTF8.GetString(secretStream.ToArray());
    }

    private static NorvelixCoreOptions Deserialize(string secretContent, string sectionName)
    {
        // JObject.Parse throws if the secret is not a JSON object, for example an array.
        var rootJson = JObject.Parse(secretContent);
        // With section "Core", {"Core":{...}} binds from the inner object, while a flat {...} with
        // no "Core" property binds from the root.
        var norvelixToken = rootJson[sectionName] ?? rootJson;

        var options = norvelixToken.ToObject<NorvelixCoreOptions>();

        if (options == null)
            throw new JsonSerializationException($"AWS secret does not contain a valid '{sectionName}' configuration.");

        return options;
    }
}

public class NorvelixCoreSecretsManagerOptions
{
    public string SectionName { get; set; } = NorvelixCoreOptions.SectionName;
    public string SecretId { get; set; } = null!;
    public string? Region { get; set; }
    public IAmazonSecretsManager? Client { get; set; }

    internal void Validate()
    {
        if (string.IsNullOrWhiteSpace(SecretId))
            throw new InvalidOperationException("AWS Secrets Manager SecretId was not provided.");

        // A blank section name falls back to the default instead of failing, unlike a blank
        // SecretId.
        if (string.IsNullOrWhiteSpace(SectionName))
            SectionName = NorvelixCoreOptions.SectionName;
    }
}
