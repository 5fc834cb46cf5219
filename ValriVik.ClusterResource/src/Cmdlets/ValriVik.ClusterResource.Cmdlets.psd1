@{
    RootModule = 'ValriVik.ClusterResource.Cmdlets.dll'
    ModuleVersion = '1.0.0'
    GUID = '5d0c3f2e-8a4b-4c1e-9f7d-2b6e1a9c4d30'
    Description = 'Site recovery cmdlets for the MetroCluster and SnapMirror cluster resources'
    PowerShellVersion = '3.0'
    CmdletsToExport = 'Add-OcsrController', 'Add-OcsrSite', 'Get-OcsrController', 'Get-OcsrSite', 'Set-OcsrController',
        'Remove-OcsrController', 'Remove-OcsrSite', 'Move-OcsrController', 'Move-OcsrHostNode', 'Get-OcsrMetroClusterRpo',
        'Set-OcsrMetroClusterRpo', 'Get-OcsrMetroClusterResource', 'Set-OcsrMetroClusterResource', 'Test-OcsrMetroClusterResource',
        'Get-OcsrSnapMirrorResource', 'Set-OcsrSnapMirrorResource', 'Test-OcsrSnapMirrorResource', 'New-OcsrSnapMirrorGroup',
        'Test-OcsrController', 'Get-MetroClusterResource', 'Set-MetroClusterResource', 'Test-MetroClusterResource'
    FunctionsToExport = @()
    AliasesToExport = @()
    VariablesToExport = @()
}
